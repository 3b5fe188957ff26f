/*
 * Device id and enabled flag with private setters, filled only from JSON; FillDefault and Verify
 * always return true.
 */
using Newtonsoft.Json;

namespace CyvaVan.DeviceCache.Items.Settings
{
    [System.Serializable]
    public class LimitedSoftwareModeSettings : BaseSettings
    {
        [JsonProperty("device-id")]
        public string DeviceId { get; private set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; private set; }

        public override bool FillDefault() => true;

        public override bool Verify() => true;
    }
}
