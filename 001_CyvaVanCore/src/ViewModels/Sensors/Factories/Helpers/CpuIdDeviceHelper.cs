/*
 * Post-processes CpuId sensor names and maps sensor view models back to their CpuId sensor kind.
 * FixNameIndex keeps the " #1" suffix only while another sensor of the same kind exists. A lone
 * first sensor loses the suffix, and when a later numbered sensor arrives, the stored first sensor
 * gets it back. GetCpuIdSensorType reads the kind from the view model's runtime type.
 */
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.CpuId;

namespace CyvaVan.Core.ViewModels.Sensors.Factories.Helpers
{
    public static class CpuIdDeviceHelper
    {
        public static void FixNameIndex<T>(Dictionary<T, ISensorViewModel> sensors
            , System.Func<string, T> createId, System.Predicate<ISensorViewModel> predicate, ISensorViewModel sensor)
        {
            var hasIndex = sensor.Name.EndsWith(" #1");
            // The predicate decides what counts as the same kind, and it is checked against every
            // sensor already in the dictionary.
            var hasSameSensorType = sensors.Any(s => predicate(s.Value));
            if (hasIndex)
            {
                if (!hasSameSensorType && sensor.Name == sensor.Name)
                {
                    sensor.Name = sensor.Name.Replace(" #1", string.Empty);
                }
            }
            else
            {
                // This is the position just before the space that precedes '#'. For "Core #2", '#'
                // is at 5, so index is 4 and name becomes "Core". A name without '#' gives IndexOf
                // -1, index -2, and nothing is renamed.
                var index = sensor.Name.IndexOf('#') - 1;
                if (index > 0)
                {
                    var name = sensor.Name.Substring(0, index);
                    var keyIndex = name + " #1";
                    var key = createId(keyIndex);
                    // The first sensor is renamed only if it was stripped earlier, that is, if its
                    // name is exactly the bare prefix.
                    if (sensors.ContainsKey(key) && sensors[key].Name == name)
                    {
                        sensors[key].Name = keyIndex;
                    }
                }
            }
        }

        public static CpuIdDeviceSensorType GetCpuIdSensorType(ISensorViewModel viewModel)
        {
            var sensorType = CpuIdDeviceSensorType.Unknown;
            // The is checks also match derived types, so the first matching branch wins. Any other
            // view model stays Unknown.
            if (viewModel is TemperatureSensorViewModel)
            {
                sensorType = CpuIdDeviceSensorType.Temperature;
            }
            else if (viewModel is Fans.FanSpeedSensorViewModel)
            {
                sensorType = CpuIdDeviceSensorType.Fan;
            }
            else if (viewModel is FanPwmSensorViewModel)
            {
                sensorType = CpuIdDeviceSensorType.FanPwm;
            }
            else if (viewModel is VoltageSensorViewModel)
            {
                sensorType = CpuIdDeviceSensorType.Voltage;
            }
            else if (viewModel is LoadSensorViewModel)
            {
                sensorType = CpuIdDeviceSensorType.Load;
            }

            return sensorType;
        }
    }
}
