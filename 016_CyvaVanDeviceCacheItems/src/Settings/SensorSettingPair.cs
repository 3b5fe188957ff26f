/*
 * Pairs a sensor with its settings, both fixed at construction;
 * NotificationService.SetNotification casts each member to the concrete types it handles.
 */
using CyvaVan.DeviceCache.Items.Sensors;

namespace CyvaVan.DeviceCache.Items.Settings
{
    public class SensorSettingPair
    {
        public BaseSensor Sensor
        {
            get;
            private set;
        }
        
        public BaseSettings Settings
        {
            get;
            private set;
        }

        public SensorSettingPair(BaseSensor sensor, BaseSettings settings)
        {
            Sensor = sensor;
            Settings = settings;
        }
    }
}
