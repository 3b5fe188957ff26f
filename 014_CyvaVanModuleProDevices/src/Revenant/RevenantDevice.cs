/*
 * Represents a connected Revenant fan controller. It hands ProFanDevice a Revenant data processor
 * over a new HID handler for the device. It derives two instance keys from the serial, one for the
 * controller and one for its LEDs, and builds a data factory for each, so LED and fan readings
 * carry different type info. Readings are yielded LED colours first, then fan data.
 */
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Module.ProDevices.Common;
using CyvaVan.Module.ProDevices.Common.FanDevice;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Revenant
{
    internal sealed class RevenantDevice : ProFanDevice, IRevenantDevice
    {
        internal RevenantDevice(HidDevice hidDevice, IProDevicesProviderBase provider, IProDeviceCommunicationProvider communicator) :
            base(provider, new RevenantDataProcessor(new ProDeviceHidCommunicationHandler(hidDevice)), communicator)
        {
            // Serial is already set by the base constructor when this runs.
            InstanceKey = new DeviceInstance(RevenantDeviceDefinition.DistinguishInfo, Serial);
            LedInstanceKey = new DeviceInstance(RevenantDeviceDefinition.LedDistinguishInfo, Serial);
            ledDataFactory = new DeviceCommunicationDataFactory(LedInstanceKey, ProDevicePathTokenParser.Instance);
            dataFactory = new DeviceCommunicationDataFactory(InstanceKey, ProDevicePathTokenParser.Instance);
            // Called last, after both keys and factories exist, with the controller's type info
            // rather than the LED one.
            ReadProtocol(InstanceKey.DeviceTypeInfo);
        }
        /// <summary>
        /// Yields the LED group colours, then the fan controller readings of ProFanDevice.
        /// </summary>
        protected override IEnumerable<DeviceCommunicationData> GetDeviceData(IGroupsService groupsService)
        {
            return this.GetLedColorData(groupsService).Concat(this.GetFanDeviceData());
        }
        /// <summary>
        /// Converts a state code to its numeric value as a byte.
        /// </summary>
        private static byte GetValue(ProDeviceTempStateCode value)
        {
            return (byte)value;
        }
        private static byte GetValue(ProDeviceFanStateCode value)
        {
            return (byte)value;
        }
    }
}
