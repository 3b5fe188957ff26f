/*
 * Represents a drive and reads only its temperature sensors, which the base names "Temp #n" by
 * sensor index.
 */
using System.Collections.Generic;

namespace CyvaVan.Module.CpuIdDevice.Devices
{
    using Module.Common;

    internal class DriveDevice : BaseCpuIdDevice
    {
        public DriveDevice(ICpuIdRemote cpuidsdk, int index)
            : base(cpuidsdk, index, "drive")
        {
        }

        protected override IEnumerable<int> SensorClasses
        {
            get
            {
                yield return sdk.SensorClassTemperature;
            }
        }
    }
}
