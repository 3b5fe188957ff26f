/*
 * Declares a processor device that reports temperature and utilization sensors and renames the
 * ones it recognizes. For each sensor, PostProcess compares the sensor class and a type code,
 * swaps in a standard name, and returns true.
 */
using System.Collections.Generic;
using CyvaVan.Module.Common;

namespace CyvaVan.Module.CpuIdDevice.Devices
{
    internal class ProcessorDevice : BaseCpuIdDevice
    {
        public ProcessorDevice(ICpuIdRemote cpuidsdk, int index) : base(cpuidsdk, index, "proc")
        {
        }

        /// <summary>
        /// Yields temperature first, then utilization, and builds the sequence again each time it
        /// is enumerated.
        /// </summary>
        protected override IEnumerable<int> SensorClasses
        {
            get
            {
                yield return sdk.SensorClassTemperature;
                yield return sdk.SensorClassUtilization;
            }
        }

        /// <summary>
        /// Tests run in order and the first match wins. Only sensorName is changed, and
        /// unrecognized sensors keep their name and return false.
        /// </summary>
        protected override bool PostProcess(int sensorIndex, int sensorClass, ref int sensorId, ref string sensorName, ref float sensorValue)
        {
            if (sensorClass == sdk.SensorClassTemperature && MatchSensorType(sensorId, 37756928))
            {
                sensorName = BuildNumberedName(SensorNameCore, sensorIndex);
                return true;
            }

            // Both this type code and the next one produce the same numbered package name.
            if (sensorClass == sdk.SensorClassTemperature && MatchSensorType(sensorId, 25174016))
            {
                sensorName = BuildNumberedName(SensorNamePackage, sensorIndex);
                return true;
            }

            if (sensorClass == sdk.SensorClassTemperature && MatchSensorType(sensorId, 29368320))
            {
                sensorName = BuildNumberedName(SensorNamePackage, sensorIndex);
                return true;
            }

            // Utilization gets a fixed name without the sensor index.
            if (sensorClass == sdk.SensorClassUtilization && MatchSensorType(sensorId, 4251648))
            {
                sensorName = SensorNameTotal;
                return true;
            }

            return false;
        }
    }
}
