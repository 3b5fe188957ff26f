/*
 * Per-fan type choice for a device with six fan ports, serialized as "fan-0" through "fan-5". Each
 * value is written as its enum member name by StringEnumConverter. A new instance leaves every
 * slot at the enum's zero value, because the constructor sets nothing. Not a BaseSettings, so it
 * has no Verify or FillDefault of its own.
 */
using System;
using CyvaVan.DeviceCache.Items.Settings.Device.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.Settings.Device
{
    [Serializable]
    public class ProFanDeviceFanTypeSettings
    {
        public ProFanDeviceFanTypeSettings()
        {

        }

        [JsonProperty("fan-0")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ProFanDeviceFanType Fan0 { get; set; }

        [JsonProperty("fan-1")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ProFanDeviceFanType Fan1 { get; set; }

        [JsonProperty("fan-2")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ProFanDeviceFanType Fan2 { get; set; }

        [JsonProperty("fan-3")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ProFanDeviceFanType Fan3 { get; set; }

        [JsonProperty("fan-4")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ProFanDeviceFanType Fan4 { get; set; }

        [JsonProperty("fan-5")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ProFanDeviceFanType Fan5 { get; set; }
    }
}
