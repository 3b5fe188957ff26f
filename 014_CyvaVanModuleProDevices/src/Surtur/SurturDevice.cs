/*
 * Surtur fan device: the constructor wraps the HID device in a communication handler and a Surtur
 * data processor for the fan device base. It then sets up two instance keys on the same serial,
 * one for the device and one for its LEDs, each with its own data factory. GetDeviceData merges
 * LED group colours with fan readings.
 */
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Module.ProDevices.Common;
using CyvaVan.Module.ProDevices.Common.FanDevice;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Surtur
{
    internal sealed class SurturDevice : ProFanDevice, ISurturDevice
    {
        internal SurturDevice(HidDevice hidDevice, IProDevicesProviderBase provider, IProDeviceCommunicationProvider communicator)
        : base(provider, new SurturDataProcessor(new ProDeviceHidCommunicationHandler(hidDevice)), communicator)
        {
            this.InstanceKey = new DeviceInstance(
                    SurturDeviceDefinition.DistinguishInfo, this.Serial);
            // The LED key differs only in type info, so control data sent to either key reaches
            // this device through its serial.
            this.LedInstanceKey = new DeviceInstance(
                SurturDeviceDefinition.LedDistinguishInfo, this.Serial);

            this.ledDataFactory = new DeviceCommunicationDataFactory(this.LedInstanceKey, ProDevicePathTokenParser.Instance);
            this.dataFactory = new DeviceCommunicationDataFactory(this.InstanceKey, ProDevicePathTokenParser.Instance);
            // Runs last, after InstanceKey is set, because it reads that key's type info.
            this.ReadProtocol(this.InstanceKey.DeviceTypeInfo);
        }

        /// <summary>
        /// Yields the LED group colours, then the fan controller readings of ProFanDevice.
        /// </summary>
        protected override IEnumerable<DeviceCommunicationData> GetDeviceData(IGroupsService groupsService)
        {
            // Concat is lazy: neither sequence is produced until the caller enumerates the result.
            return this.GetLedColorData(groupsService).Concat(this.GetFanDeviceData());
        }

        private static byte Convert(ProDeviceTempStateCode value)
        {
            return (byte)value;
        }

        private static byte Convert(ProDeviceFanStateCode value)
        {
            return (byte)value;
        }
    }
}
