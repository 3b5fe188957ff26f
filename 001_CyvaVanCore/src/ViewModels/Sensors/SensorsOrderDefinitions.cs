/*
 * Maps sensor view model types to display positions in two ways: a dictionary of sort ranks and a
 * list whose indexes give tile and settings order. GetSensorOrderIndex looks up the exact runtime
 * type, so a type with no entry of its own, derived or not, ranks 0, the same as
 * TemperatureSensorViewModel. GetTileUid writes a list index into the sensor's unique identifier,
 * and GetSettingsOrder maps a stored index back to the first index holding that same type.
 */
using System;
using System.Collections.Generic;
using CyvaVan.Core.ViewModels.Sensors.Fans;

namespace CyvaVan.Core.ViewModels.Sensors
{
    public class SensorsOrderDefinitions
    {
        /// <summary>
        /// Ranks are not unique: for example AsetekProTempSensorViewModel shares 2 with
        /// CoolitTempOrCurrentSensorViewModel, so the rank alone does not order such types against
        /// each other.
        /// </summary>
        private static readonly Dictionary<Type, int> Order = new Dictionary<Type, int>
        {
            { typeof(TemperatureSensorViewModel), 0 },
            { typeof(ProDeviceTempSensorViewModel), 1 },
            { typeof(CoolitTempOrCurrentSensorViewModel), 2 },
            { typeof(AsetekProTempSensorViewModel), 2},

            { typeof(CoolitFanSensorViewModel), 3 },
            { typeof(FanSpeedSensorViewModel), 4 },
            { typeof(AsetekFanSensorViewModel), 5 },
            { typeof(AsetekV2FanSensorViewModel), 6 },
            { typeof(AsetekProFanSensorViewModel), 6},
            { typeof(WhiptailFanSensorViewModel), 7 },
            { typeof(CoolingNodeFanSensorViewModel), 8 },
            { typeof(ProDeviceFanSensorViewModel), 9 },

            { typeof(CoolitPumpSensorViewModel), 10 },
            { typeof(AsetekPumpSensorViewModel), 11},
            { typeof(AsetekProPumpSensorViewModel), 11},

            { typeof(CpuVoltageSensorViewModel), 12 },
            { typeof(BatVoltageSensorViewModel), 13 },
            { typeof(ProDeviceVoltageSensorViewModel), 14 },
            { typeof(PsuVoltageSensorViewModel), 15 },
            { typeof(VoltageSensorViewModel), 16 },

            { typeof(LoadSensorViewModel), 17 },

            { typeof(FanPwmSensorViewModel), 18 },

            { typeof(AsetekLedColorSensorViewModel), 19 },
            { typeof(AsetekV2LedColorSensorViewModel), 20 },
            { typeof(CoolitLedColorSensorViewModel), 21 },
            { typeof(AsetekProLedColorSensorViewModel), 20 },
            { typeof(CurrentSensorViewModel), 22 },

            { typeof(JotunLedStripGroupViewModel), 23 },
            { typeof(CrystalLedStripGroupViewModel), 24},
            { typeof(LedStripGroupViewModel), 25},

            { typeof(DramTimingsSensorViewModel), 26 }
        };

        /// <summary>
        /// The position in this list is the order value; IndexOf returns the first match, so a type
        /// listed twice, such as ProDeviceTempSensorViewModel at 1 and 3, resolves to its first
        /// index.
        /// </summary>
        private static readonly List<Type> SettingsOrder = new List<Type>
        {
            typeof(TemperatureSensorViewModel),
            typeof(ProDeviceTempSensorViewModel),
            typeof(CoolitTempOrCurrentSensorViewModel),
            typeof(ProDeviceTempSensorViewModel),

            typeof(CoolitFanSensorViewModel),
            typeof(FanSpeedSensorViewModel),
            typeof(AsetekFanSensorViewModel),
            typeof(AsetekV2FanSensorViewModel),
            typeof(WhiptailFanSensorViewModel),
            typeof(CoolingNodeFanSensorViewModel),
            typeof(ProDeviceFanSensorViewModel),
            typeof(ProDeviceFanSensorViewModel),

            typeof(CoolitPumpSensorViewModel),
            typeof(AsetekPumpSensorViewModel),

            typeof(VoltageSensorViewModel),
            typeof(ProDeviceVoltageSensorViewModel),
            typeof(ProDeviceVoltageSensorViewModel),

            typeof(LoadSensorViewModel),

            typeof(FanPwmSensorViewModel),

            typeof(AsetekLedColorSensorViewModel),
            typeof(AsetekV2LedColorSensorViewModel),
            typeof(CoolitLedColorSensorViewModel),
            typeof(CurrentSensorViewModel),

            typeof(JotunLedStripGroupViewModel),
            typeof(LedStripGroupViewModel),

            typeof(DramTimingsSensorViewModel),

            typeof(AsetekProTempSensorViewModel),
            typeof(AsetekProFanSensorViewModel),
            typeof(AsetekProPumpSensorViewModel),
            typeof(AsetekProLedColorSensorViewModel),

            typeof(CrystalLedStripGroupViewModel)
        };

        /// <summary>
        /// Numbering starts at 1, so MainV is 1 and each later member is one higher, ending with
        /// Channel at 15.
        /// </summary>
        public enum PSUSensorOrderDefinition
        {
            MainV = 1,
            PowerIn,
            PowerOut,
            Output12vV,
            Output12vA,
            Output12vW,
            Output5vV,
            Output5vA,
            Output5vW,
            Output3vV,
            Output3vA,
            Output3vW,
            Temp,
            Fan,
            Channel,
        }

        /// <summary>
        /// The uid is always filled from the sensor, but its Order is set and true returned only
        /// when the sensor is neither a ProDeviceTempSensorViewModel (the is check also matches
        /// subclasses) nor exactly a TemperatureSensorViewModel, and its exact type is in
        /// SettingsOrder. For example a CoolitFanSensorViewModel gets Order 4.
        /// </summary>
        public static bool GetTileUid(ISensorViewModel device, out UniqueIdentifier uid)
        {
            uid = device.GetUniqueIdentifier();
            if (!(device is ProDeviceTempSensorViewModel) && !device.GetType().Equals(typeof(TemperatureSensorViewModel)))
            {
                int idx = SettingsOrder.IndexOf(device.GetType());
                if (idx != -1)
                {
                    uid.Order = idx;
                    return true;
                }
            }
            return false;
        }

        public static int GetSettingsOrder(int order)
        {
            // Out-of-range input gives -1; within range the result is the first index holding the
            // same type, so 3 gives 1, 11 gives 10, and 4 stays 4.
            if (order < SettingsOrder.Count && order >= 0)
            {
                return SettingsOrder.IndexOf(SettingsOrder[order]);
            }

            return -1;
        }

        public static int GetSensorOrderIndex(ISensorViewModel device)
        {
            var deviceType = device.GetType();
            // The bool result is ignored; on a miss index keeps its default of 0.
            Order.TryGetValue(deviceType, out int index);

            return index;
        }
    }
}
