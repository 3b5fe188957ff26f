/*
 * Represents the mainboard and reads its fan, temperature and voltage sensors. Its "mainboard"
 * identity also makes the base send the bridge models. Fan and temperature names are numbered by
 * the base, while voltage sensors are kept only if they are battery or core voltage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Module.Common;

namespace CyvaVan.Module.CpuIdDevice.Devices
{
    internal class MainboardDevice : BaseCpuIdDevice
    {
        public MainboardDevice(ICpuIdRemote cpuidsdk, int index)
            : base(cpuidsdk, index, "mainboard")
        {
        }

        protected override IEnumerable<int> SensorClasses
        {
            get
            {
                yield return sdk.SensorClassFan;
                yield return sdk.SensorClassTemperature;
                yield return sdk.SensorClassVoltage;
            }
        }

        protected override bool PostProcess(int sensorIndex, int sensorClass, ref int sensorId, ref string sensorName, ref float sensorValue)
        {
            if (sensorClass == sdk.SensorClassVoltage)
            {
                // Both name checks are exact, case-insensitive comparisons on the whole name, not
                // substring matches.
                if (StringComparer.OrdinalIgnoreCase.Equals("VBAT", sensorName))
                {
                    sensorName = SensorNameVBat;
                    return true;
                }

                var vCorePotentialNames = new[] { "CPU VCORE", "VCORE", "CPU Core Voltage", "CPU" };
                // The ref parameter is copied to a local because a lambda cannot capture a ref
                // parameter.
                var currentName = sensorName;
                if (vCorePotentialNames.Any(name => StringComparer.OrdinalIgnoreCase.Equals(name, currentName)))
                {
                    sensorName = SensorNameVCore;
                    return true;
                }

                // Any other voltage sensor is dropped.
                return false;
            }

            return base.PostProcess(sensorIndex, sensorClass, ref sensorId, ref sensorName, ref sensorValue);
        }
    }
}
