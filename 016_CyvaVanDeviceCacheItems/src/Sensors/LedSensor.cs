/*
 * Sensor that holds string values, with its sensor type fixed by the constructor and reported
 * unchanged through SensorType.
 */
using CyvaVan.DeviceCache.Items.Sensors;

namespace CyvaVan.DeviceCache.Items.Sensors
{
    public class LedSensor : BaseSensorValue<string>
    {
        private SensorType sensorType;

        public LedSensor(SensorType sensorType, string id, int index) : base(id, index)
        {
            this.sensorType = sensorType;
        }

        public override SensorType SensorType => this.sensorType;
    }
}
