/*
 * Declares the cooler device type for the third-fan model, keeping the shared cooler device
 * behaviour.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.PlatinumDevices;
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.PlatinumCooler;
using HidSharp;

namespace CyvaVan.Module.PlatinumDevices.PlatinumXTH150iCooler
{
    internal class H150iXTCoolerDevice : PlatinumCoolerDevice
    {
        public H150iXTCoolerDevice(DeviceInstance deviceInstance, HidDevice hidDevice, PlatinumCoolerDataProcessor processor, PlatinumDeviceDataHelper helper) 
            : base(deviceInstance, hidDevice, processor, helper)
        {
        }

        public static H150iXTCoolerDevice Create(DeviceInstance deviceInstance, HidDevice hidDevice)
        {
            // Unlike the other cooler types, the processor here is the H150iXT subclass, which
            // reads and writes the Index2 fan. The helper is still the standard cooler helper
            // around it.
            var platinumCoolerDataProcessor = new H150iXTCoolerDataProcessor(deviceInstance, hidDevice);
            var helper = new PlatinumCoolerDataHelper(platinumCoolerDataProcessor, deviceInstance);
            return new H150iXTCoolerDevice(deviceInstance, hidDevice, platinumCoolerDataProcessor, helper);
        }
    }
}
