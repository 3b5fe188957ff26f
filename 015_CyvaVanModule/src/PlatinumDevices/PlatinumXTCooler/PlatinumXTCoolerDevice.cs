/*
 * Declares another cooler device type with no behaviour of its own beyond the shared cooler
 * device. Create builds the standard cooler data processor from the instance and HID handle, wraps
 * it in a cooler data helper, and hands all four to the constructor.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.PlatinumDevices;
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Log;
using CyvaVan.Module.PlatinumDevices.Common.Packets;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Utils;
using CyvaVan.Module.PlatinumDevices.PlatinumCooler;
using HidSharp;

namespace CyvaVan.Module.PlatinumDevices.PlatinumXTCooler
{
    internal class PlatinumXTCoolerDevice : PlatinumCoolerDevice
    {
        public PlatinumXTCoolerDevice(DeviceInstance deviceInstance, HidDevice hidDevice, PlatinumCoolerDataProcessor processor, PlatinumDeviceDataHelper helper) 
            : base(deviceInstance, hidDevice, processor, helper)
        {
        }

        public static PlatinumXTCoolerDevice Create(DeviceInstance deviceInstance, HidDevice hidDevice)
        {
            var platinumCoolerDataProcessor = new PlatinumCoolerDataProcessor(deviceInstance, hidDevice);
            // The helper and the base share this one processor object for the device.
            var helper = new PlatinumCoolerDataHelper(platinumCoolerDataProcessor, deviceInstance);
            return new PlatinumXTCoolerDevice(deviceInstance, hidDevice, platinumCoolerDataProcessor, helper);
        }
    }
}
