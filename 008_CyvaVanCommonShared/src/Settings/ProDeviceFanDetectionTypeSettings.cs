/*
 * Pairs a sensor with a fan detection type. The constructors chain downward: no arguments gives a
 * default sensor and Auto, and a sensor alone also gets Auto.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;

namespace CyvaVan.Common.Shared.Settings
{
    public class ProDeviceFanDetectionTypeSettings
    {
        public SensorInstance Sensor { get; set; }

        public ProDeviceFanDetectionType Type { get; set; }

        public ProDeviceFanDetectionTypeSettings()
            : this(default(SensorInstance))
        {
        }

        public ProDeviceFanDetectionTypeSettings(SensorInstance sensor)
            : this(sensor, ProDeviceFanDetectionType.Auto)
        {
        }

        public ProDeviceFanDetectionTypeSettings(SensorInstance sensor, ProDeviceFanDetectionType type)
        {
            Sensor = sensor;
            Type = type;
        }
    }
}
