/*
 * Small predicates on SensorType used to classify sensors. Each is a plain equality test, and
 * IsTemp counts Temperature, TemperatureCore and TemperaturePackage as temperature kinds.
 */
namespace CyvaVan.DeviceCache.Items.Sensors
{
    public static class SensorTypeExt
    {
        #region Public Methods and Operators

        /// <summary>
        /// IsFan and IsPump are separate tests, so a pump never counts as a fan.
        /// </summary>
        public static bool IsFan(this SensorType type)
        {
            return type == SensorType.Fan;
        }

        #endregion Public Methods and Operators

        public static bool IsPump(this SensorType type)
        {
            return type == SensorType.Pump;
        }

        public static bool IsLed(this SensorType type)
        {
            return type == SensorType.Led;
        }

        public static bool IsTemp(this SensorType type)
        {
            return type == SensorType.Temperature || type == SensorType.TemperatureCore || type == SensorType.TemperaturePackage;
        }
    }
}
