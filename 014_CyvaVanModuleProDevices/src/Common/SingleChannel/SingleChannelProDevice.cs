/*
 * Specializes the shared pro-device behavior for hardware with a single LED strip, Index0. Every
 * strip-indexed override forwards to the base implementation only when given Index0; for any other
 * index it does nothing, returns empty results or reports the channel as handled. This lets
 * inherited logic loop over strip indexes without reaching strips this device lacks. The
 * device-level entry points for presets and external temperature are fixed to Index0, and
 * GetDeviceData reports version, protocol and strip 0 colors through the inherited data factory.
 */
namespace CyvaVan.Module.ProDevices.Common.SingleChannel
{
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
    using CyvaVan.Common.Shared.Communication;
    using CyvaVan.Common.Shared.DataSerialization.ProDevices;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.CachedSettings;
    using CyvaVan.Common.Shared.Settings.Led;
    using System.Collections.Generic;
    using System.Linq;

    internal abstract class SingleChannelProDevice : ProDevice, ISingleChannelProDevice
    {
        /// <summary>
        /// The constructor adds no state; the provider, data processor and communicator go straight
        /// to ProDevice.
        /// </summary>
        public SingleChannelProDevice(IProDevicesProviderBase provider, ProDeviceDataProcessor dataProcessor, IProDeviceCommunicationProvider communicator)
            : base(provider, dataProcessor, communicator)
        {
        }

        public override void SetDevicePreset()
        {
            // Switching strip 0 to Direct mode is the whole preset step; no brightness, mode or
            // group data is written here.
            this.DataWriter.WriteLedMode(ProDeviceLedStripIndexType.Index0, ProDeviceLedMode.Direct);
        }

        public override void UpdateExternalTemperature()
        {
            this.UpdateExternalTemperatureLed(ProDeviceLedStripIndexType.Index0);
        }

        public override void ProcessExternalTemperatureData(DeviceCommunicationData data)
        {
            // Only data whose path token parses to the Led setting is handled; any other setting
            // value is ignored without error.
            if (ProDevicePathTokenParser.Instance.GetEnumValue<ExternalTemperatureSetting>(data.DevicePathToken) == ExternalTemperatureSetting.Led)
            {
                // Forwards the raw payload for strip 0 to the inherited overload, passing 1 as its
                // third argument.
                this.ProcessExternalTemperatureData(data.Data, ProDeviceLedStripIndexType.Index0, 1);
            }
        }

        protected override void GetAllLeds(IReadableSettings settings, RgbColor color, ProDeviceLedStripIndexType ledIndex, out List<LedStripGroup> groups, out byte brightness, out LedStripMode mode)
        {
            // For strip 0 the base reads groups, brightness and mode from settings; for any other
            // index all three out values get empty placeholders, since out parameters must be
            // assigned on every path.
            if (ledIndex == ProDeviceLedStripIndexType.Index0)
            {
                base.GetAllLeds(settings, color, ledIndex, out groups, out brightness, out mode);
            }
            else
            {
                ////When some new strip will come
                groups = new List<LedStripGroup>();
                brightness = 0;
                mode = default(LedStripMode);
            }
        }

        protected override IEnumerable<ProDeviceLedColorContainer> GetColorContainerData(IGroupsService groupsService, ProDeviceLedStripIndexType ledIndex)
        {
            if (ledIndex == ProDeviceLedStripIndexType.Index0)
            {
                // Other strips yield an empty sequence, so callers such as GetDeviceData emit no
                // color entries for them.
                return base.GetColorContainerData(groupsService, ledIndex);
            }
            else
            {
                ////When some new strip will come
                return Enumerable.Empty<ProDeviceLedColorContainer>();
            }
        }

        protected override void WriteNativeChannel(ProDeviceLedStripIndexType ledStripIndex, LedNativeGroup[] groups, LedNativeMode mode, byte brightness)
        {
            // This and the following write and preset overrides share one guard: only Index0
            // reaches the base writer, and other indexes are dropped silently with nothing sent to
            // the device.
            if (ledStripIndex == ProDeviceLedStripIndexType.Index0)
            {
                base.WriteNativeChannel(ledStripIndex, groups, mode, brightness);
            }
        }

        protected override void WriteNativePreset(ProDeviceLedStripIndexType ledStripIndex, byte brightness, LedNativeMode mode, LedNativeGroup[] groups)
        {
            if (ledStripIndex == ProDeviceLedStripIndexType.Index0)
            {
                base.WriteNativePreset(ledStripIndex, brightness, mode, groups);
            }
        }

        protected override void PreparePreset(ProDeviceLedStripIndexType ledStripIndex, byte brightness, LedStripMode mode)
        {
            if (ledStripIndex == ProDeviceLedStripIndexType.Index0)
            {
                base.PreparePreset(ledStripIndex, brightness, mode);
            }
        }

        protected override void WritePreset(ProDeviceLedStripIndexType ledStripIndex, List<LedStripGroup> parts, byte brightness, LedStripMode mode)
        {
            if (ledStripIndex == ProDeviceLedStripIndexType.Index0)
            {
                base.WritePreset(ledStripIndex, parts, brightness, mode);
            }
        }

        protected override void WriteLedGroups(ProDeviceLedStripIndexType ledStripIndex, List<LedStripGroup> parts, LedStripMode mode)
        {
            if (ledStripIndex == ProDeviceLedStripIndexType.Index0)
            {
                base.WriteLedGroups(ledStripIndex, parts, mode);
            }
        }

        protected override void WriteSequentialLedGroup(ProDeviceLedStripIndexType ledStripIndex, LedStripGroup sequentialPart, byte length)
        {
            if (ledStripIndex == ProDeviceLedStripIndexType.Index0)
            {
                base.WriteSequentialLedGroup(ledStripIndex, sequentialPart, length);
            }
        }

        protected override void SetDefaultPresetEffect(ProDeviceLedStripIndexType ledStripIndex, LedStripMode mode, byte brightness, int groupCount)
        {
            if (ledStripIndex == ProDeviceLedStripIndexType.Index0)
            {
                base.SetDefaultPresetEffect(ledStripIndex, mode, brightness, groupCount);
            }
        }

        protected override void WriteDirect(ProDeviceLedStripIndexType ledStripIndex, List<LedStripGroup> parts, LedStripMode mode, byte brightness)
        {
            if (ledStripIndex == ProDeviceLedStripIndexType.Index0)
            {
                base.WriteDirect(ledStripIndex, parts, mode, brightness);
            }
        }

        protected override bool HandleDirectLightChannel(ProDeviceLedStripIndexType channelIndex, byte[] bytes, ref int offset)
        {
            // Returns true for any channel other than Index0 without calling the base and leaves
            // offset unchanged, so that channel counts as handled; for Index0 both the result and
            // the offset advance come from the base.
            return channelIndex != ProDeviceLedStripIndexType.Index0 || base.HandleDirectLightChannel(channelIndex, bytes, ref offset);
        }

        protected override void WriteChannel(ProDeviceLedStripIndexType index, RgbColor[] colors)
        {
            if (index == ProDeviceLedStripIndexType.Index0)
            {
                base.WriteChannel(index, colors);
            }
        }

        protected override void UpdateExternalTemperatureLed(ProDeviceLedStripIndexType ledIndex)
        {
            if (ledIndex == ProDeviceLedStripIndexType.Index0)
            {
                base.UpdateExternalTemperatureLed(ledIndex);
            }
        }

        /// <summary>
        /// This is an iterator, so nothing is built until the caller enumerates it; it yields three
        /// version and protocol entries, then one LedColor entry per container of strip 0.
        /// </summary>
        protected override IEnumerable<DeviceCommunicationData> GetDeviceData(IGroupsService groupsService)
        {
            yield return this.ledDataFactory.CreateData(this.FirmwareVersion, ProDeviceSensorType.FirmwareVersion);
            yield return this.ledDataFactory.CreateData(this.BootloaderVersion, ProDeviceSensorType.BootloaderVersion);
            // The protocol field is narrowed to a byte before being wrapped.
            yield return this.ledDataFactory.CreateData((byte)this.protocol, ProDeviceSensorType.Protocol);
            foreach (var data in this.GetColorContainerData(groupsService, ProDeviceLedStripIndexType.Index0))
            {
                // Each color is serialized with ToByteArray and tagged with the container's own
                // strip and group indexes.
                yield return this.ledDataFactory.CreateData(data.RgbColor.ToByteArray(), ProDeviceSensorType.LedColor, data.LedStripIndex, data.LedGroupIndex);
            }
        }
    }
}
