/*
 * JSON request naming a sensor, a float timestamp and a request type, with the type serialized by
 * enum name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.TimestampSync
{
    public class TimestampSyncRequest
    {
        [JsonProperty("sensor-id")]
        public string SensorId { get; set; }

        [JsonProperty("timestamp")]
        public float Timestamp { get; set; }

        [JsonProperty("request-type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public TimestampSyncRequestType RequestType { get; set; }
    }
}
