/*
 * Maps each sensor type to the concrete sensor class that stores its values, passing the id and
 * index through unchanged. Most kinds share FloatSensor, which keeps the requested type: fans,
 * pumps, temperatures, DRAM timings, voltages, powers, currents, load and battery charge. Battery
 * status, LED and GPU status kinds each get their own class.
 */
using System;

namespace CyvaVan.DeviceCache.Items.Sensors
{
    public static class SensorFactory
    {
        #region Public Methods and Operators

        /// <summary>
        /// Any type not listed here, including one newly added to SensorType, reaches the plain
        /// Exception at the end, so a new kind needs a case here before devices can create it.
        /// </summary>
        public static BaseSensor CreateSensor(SensorType type, string id, int index)
        {
            switch (type)
            {
                case SensorType.Fan:
                case SensorType.Pump:
                case SensorType.Temperature:
                case SensorType.TemperatureCore:
                case SensorType.TemperaturePackage:
                case SensorType.CasLatency:
                case SensorType.CommandRate:
                case SensorType.CycleTime:
                case SensorType.DramFrequency:
                case SensorType.RasPrecharge:
                case SensorType.RasToCasDelay:
                case SensorType.VoltageIn:
                case SensorType.Voltage3V:
                case SensorType.Voltage5V:
                case SensorType.Voltage12V:
                case SensorType.VoltageBat:
                case SensorType.VoltageCore:
                case SensorType.PowerIn:
                case SensorType.PowerOut:
                case SensorType.Power12V:
                case SensorType.Power5V:
                case SensorType.Power3V:
                case SensorType.CurrentItem12V:
                case SensorType.CurrentItemSata:
                case SensorType.CurrentItemAtx:
                case SensorType.Current12V:
                case SensorType.Current5V:
                case SensorType.Current3V:
                case SensorType.Load:
                case SensorType.BatteryCharge:
                case SensorType.CujoCPUPump:
                case SensorType.CujoCPUTemperature:
                case SensorType.CujoGPUPump:
                case SensorType.CujoGPUTemperature:
                    return new FloatSensor(type, id, index);
                // BatteryStatusSensor and CujoGPUStatusSensor receive no type argument, while
                // LedSensor, like FloatSensor, is given the type.
                case SensorType.BatteryStatus:
                    return new BatteryStatusSensor(id, index);
                case SensorType.Led:
                    return new LedSensor(type, id, index);
                case SensorType.CujoGPUStatus:
                    return new CujoGPUStatusSensor(id, index);
            }

            throw new Exception();
        }

        #endregion Public Methods and Operators
    }
}
