/*
 * Holds one LED channel, with its type, brightness and ordered groups, as mapped to JSON, and
 * forwards verification, alert and external-temperature work to its ProDeviceLedGroup items. A
 * Disconnected channel passes Verify without looking at its groups, and its alert copy has no
 * groups. Temperature data is packed as two bytes per group, in group order.
 */
using System.Collections.Generic;
using System.Linq;
using CyvaVan.DeviceCache.Items.Devices;
using CyvaVan.DeviceCache.Items.Settings.Led.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.Settings.Led
{
    [System.Serializable]
    public class ProDeviceLedChannel
    {
        [JsonProperty("channel-type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ProDeviceLedChannelType ChannelType { get; set; }

        [JsonProperty("brightness")]
        public int Brightness { get; set; }

        [JsonProperty("groups")]
        public List<ProDeviceLedGroup> Groups { get; set; }

        public ProDeviceLedChannel()
        {
            Groups = new List<ProDeviceLedGroup>();
        }

        public bool Verify()
        {
            if (ChannelType == ProDeviceLedChannelType.Disconnected)
                return true;
            // An empty group list passes, since All over no items returns true.
            return Groups.All(g => g.Verify());
        }

        internal ProDeviceLedChannel GetAlertSettings(string color)
        {
            List<ProDeviceLedGroup> list = new List<ProDeviceLedGroup>();
            // A connected channel maps each group to a static alert group over the same LED range,
            // keeping the order. Brightness and type are copied unchanged.
            if (ChannelType != ProDeviceLedChannelType.Disconnected)
            {
                foreach (var group in Groups)
                {
                    list.Add(group.GetAlertSettings(color));
                }
            }

            return new ProDeviceLedChannel
            {
                Brightness = Brightness,
                ChannelType = this.ChannelType,
                Groups = list
            };
        }

        internal bool HasExternalTemperatureSensor()
        {
            return this.Groups.Any(g => g.HasExternalTemperatureSensor());
        }

        internal byte[] GetExternalTemperatureBytes(BaseDevice parentDevice)
        {
            var bytesPerSensor = 2;
            // Three groups give a 6-byte array: 0x01 and the first reading, then the same pair for
            // the second and third groups. Every group is queried, whether or not it names a
            // sensor.
            var data = new byte[this.Groups.Count * bytesPerSensor];
            var index = 0;
            for (var i = 0; i < Groups.Count; i++)
            {
                var result = GlobalLocator.ExternalTemperatureService.GetExternalTemperature(parentDevice, Groups[i].ExternalTemperatureSensor);
                var bytes = new byte[] { 0x01, result.Value };
                System.Array.Copy(bytes, 0, data, index, bytesPerSensor);
                index += bytesPerSensor;
            }
            return data;
        }
    }
}
