/*
 * JSON request naming a sensor with integer x and y values and a wave index.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.TriggerAction
{
    public class TriggerActionRequest
    {
        [JsonProperty("sensor-id")]
        public string SensorId { get; set; }

        [JsonProperty("x")]
        public int X { get; set; }

        [JsonProperty("y")]
        public int Y { get; set; }

        [JsonProperty("wave-index")]
        public int WaveIndex { get; set; }
    }
}
