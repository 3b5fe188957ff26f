/*
 * Ties a sensor to a direct-light payload and stamps an expiry time, Valid, at construction.
 */
using System;
using CyvaVan.DeviceCache.Items.Sensors;

// ReSharper disable once CheckNamespace
namespace CyvaVan.DeviceCache.Items.Settings.DirectLight
{
    public class SensorDirectLightPair
    {
        public SensorDirectLightPair(BaseSensor sensor, BaseDirectLight directLight)
        {
            Sensor = sensor;
            DirectLight = directLight;
            // Local-time ticks 33 ms ahead; one tick is 100 ns, so 330,000 ticks are added.
            // Compare against DateTime.Now.Ticks, not UTC.
            Valid = DateTime.Now.AddMilliseconds(33).Ticks;
        }

        public long Valid { get; private set; }
        public BaseSensor Sensor { get; private set; }
        public BaseDirectLight DirectLight { get; private set; }
    }
}
