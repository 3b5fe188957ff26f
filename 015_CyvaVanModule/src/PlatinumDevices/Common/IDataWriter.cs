/*
 * Writes pump and fan settings, LED mode, palette index, palette colour and direct LED mode to a
 * device, and every write is tagged with an atomic identifier. SetDirectLedMode also takes a
 * brightness byte and a flag for a changed LED count.
 */
using CyvaVan.Module.PlatinumDevices.Common.Settings;

namespace CyvaVan.Module.PlatinumDevices.Common
{
    internal interface IDataWriter
    {
        void SetFanAndPumpSettings(OutgoingPumpFanSettings settings, int atomicId);

        void SetLedModeSettings(OutgoingLedModeSettings settings, int atomicId);

        void SetLedPaletteIndexSettings(OutgoingLedPaletteIndexSettings settings, int atomicId);

        void SetLedPaletteColorSettings(OutgoingLedPaletteColorSettings settings, int atomicId);

        void SetDirectLedMode(bool enable, byte brightness, bool differentCount, int atomicId);
    }
}
