/*
 * Float-valued sensor whose kind is chosen at construction, so one class serves every float sensor
 * type the factory creates and reports that type through the SensorType override.
 */
using CyvaVan.DeviceCache.Items.Sensors;

namespace CyvaVan.DeviceCache.Items.Sensors
{
    public class FloatSensor : BaseSensorValue<float>
    {
        #region Public Constructors

        public FloatSensor(SensorType sensorType, string id, int index) : base(id, index)
        {
            this.sensorType = sensorType;
        }

        private SensorType sensorType;

        #endregion Public Constructors

        #region Public Properties

        public override SensorType SensorType => sensorType;

        #endregion Public Properties
    }
}
