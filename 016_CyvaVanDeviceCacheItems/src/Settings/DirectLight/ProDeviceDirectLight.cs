/*
 * Direct-light payload for a two-channel device, each channel holding colour strings and a channel
 * type. BorealisDirectLight reuses the same shape but swaps the JSON keys, so the two channels
 * trade places when read from or written to JSON. The properties are virtual so that subclass can
 * attach different JSON names.
 */
using System.Collections.Generic;
using CyvaVan.DeviceCache.Items.Settings.Led.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.Settings.DirectLight
{
    [System.Serializable]
    public class ProDeviceDirectLight : BaseDirectLight
    {
        public ProDeviceDirectLight()
        {

        }

        [JsonProperty("channel-one")]
        public virtual ProDeviceDirectLightChannel ChannelOne { get; set; }

        [JsonProperty("channel-two")]
        public virtual ProDeviceDirectLightChannel ChannelTwo { get; set; }
    }

    [System.Serializable]
    public class BorealisDirectLight : ProDeviceDirectLight
    {
        public BorealisDirectLight()
        {

        }

        /// <summary>
        /// Swapped names: JSON "channel-two" fills ChannelOne and "channel-one" fills ChannelTwo,
        /// and writing reverses the same way.
        /// </summary>
        [JsonProperty("channel-two")]
        public override ProDeviceDirectLightChannel ChannelOne { get; set; }

        [JsonProperty("channel-one")]
        public override ProDeviceDirectLightChannel ChannelTwo { get; set; }
    }

    [System.Serializable]
    public class ProDeviceDirectLightChannel
    {
        /// <summary>
        /// Starts with an empty Colors list so a new channel never begins with null colours.
        /// </summary>
        public ProDeviceDirectLightChannel()
        {
            Colors = new List<string>();
        }

        [JsonProperty("colors")]
        public List<string> Colors { get; set; }

        [JsonProperty("channel-type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ProDeviceLedChannelType ChannelType { get; set; }
    }
}
