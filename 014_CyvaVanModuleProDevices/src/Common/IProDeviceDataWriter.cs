/*
 * Write side of the device protocol, mostly LED commands addressed by strip index: single LEDs by
 * colour or raw channels, sequence colours, triggers, clears, groups, mode, brightness, count and
 * port type, plus device id, test flag and bootloader entry.
 */
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;

namespace CyvaVan.Module.ProDevices.Common
{
    internal interface IProDeviceDataWriter
    {
        void EnterBootloader();
        void WriteDeviceId(uint value);
        void WriteTestFlag(bool value);
        void WriteLedColorValue(ProDeviceLedStripIndexType stripIndex, byte ledIndex, RgbColor color);
        void WriteLedRGBValue(ProDeviceLedStripIndexType stripIndex, byte ledIndex, byte r, byte g, byte b);
        void WriteLedSequenceColor(ProDeviceLedStripIndexType stripIndex, ProDeviceLedCommand command);
        void WriteLedTrigger(ProDeviceLedStripIndexType index);
        /// <summary>
        /// Unlike WriteLedTrigger, this takes no strip index.
        /// </summary>
        void WriteLedTriggerAll();
        void WriteLedClear(ProDeviceLedStripIndexType index);
        byte WriteLedGroupSet(ProDeviceLedStripIndexType index, ProDeviceGroupLedCommand command);
        void WriteLedExternalTemperature(ProDeviceLedStripIndexType index, byte groupIndex,
        double value);
        void WriteLedGroupsClear(ProDeviceLedStripIndexType index);
        void WriteLedMode(ProDeviceLedStripIndexType index, ProDeviceLedMode mode);
        void WriteLedBrightness(ProDeviceLedStripIndexType index, byte value);
        void WriteLedCount(ProDeviceLedStripIndexType index, byte value);
        void WritePortType(ProDeviceLedStripIndexType index, LedStripMode mode);
        /// <summary>
        /// The result is read back through ReadLedAutodetectionResults on the reader, which takes
        /// the same strip index type.
        /// </summary>
        void StartLedAutodetection(ProDeviceLedStripIndexType index);
    }
}
