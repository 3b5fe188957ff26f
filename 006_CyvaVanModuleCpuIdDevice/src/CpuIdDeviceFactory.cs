/*
 * Maps an SDK device index to the wrapper type for its device class: processor, drive, mainboard
 * or battery.
 */
using System;
using CyvaVan.Module.Common;
using CyvaVan.Module.CpuIdDevice.Devices;

namespace CyvaVan.Module.CpuIdDevice
{
    internal static class CpuIdDeviceFactory
    {
        public static BaseCpuIdDevice CreateCpuIdDevice(ICpuIdRemote sdk, int index)
        {
            if (sdk != null)
            {
                // The class is compared against each SDK class constant in turn. An unmatched
                // class or a null SDK returns null, which the caller filters out.
                var classDevice = (UInt32)sdk.GetDeviceClass(index);
                if (classDevice == sdk.ClassDeviceProcessor)
                {
                    return new ProcessorDevice(sdk, index);
                }

                if (classDevice == sdk.ClassDeviceDrive)
                {
                    return new DriveDevice(sdk, index);
                }

                if (classDevice == sdk.ClassDeviceMainboard)
                {
                    return new MainboardDevice(sdk, index);
                }

                if (classDevice == sdk.ClassDeviceBattery)
                {
                    return new BatteryDevice(sdk, index);
                }
            }

            return null;
        }
    }
}
