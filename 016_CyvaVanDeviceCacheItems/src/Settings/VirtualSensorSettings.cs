/*
 * Virtual sensor id and float value with private setters, filled only from JSON; FillDefault and
 * Verify always return true.
 */
using Newtonsoft.Json;

namespace CyvaVan.DeviceCache.Items.Settings
{
    [System.Serializable]
    public class VirtualSensorSettings : BaseSettings
    {
        [JsonProperty("sensor-id")]
        public string SensorId { get; private set; }

        [JsonProperty("sensor-value")]
        public float Value { get; private set; }

        public override bool FillDefault() => true;

        public override bool Verify() => true;
    }
}
