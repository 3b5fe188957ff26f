/*
 * Immutable result pairing a device id with an integer value, set once by the constructor and
 * serialized to JSON.
 */
using Newtonsoft.Json;

namespace CyvaVan.DeviceCache.Items.Values
{
    public class AutodetectResultInfo
    {
        [JsonProperty("device-id")]
        public string DeviceId { get; private set; }

        [JsonProperty("value")]
        public int Value { get; private set; }

        public AutodetectResultInfo(string deviceId, int value)
        {
            DeviceId = deviceId;
            Value = value;
        }
    }
}
