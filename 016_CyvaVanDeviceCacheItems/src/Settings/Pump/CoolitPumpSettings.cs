/*
 * Holds a Coolit pump's mode as mapped to JSON, defaulting to Quiet, with Perfomance as the alert
 * override.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.Settings.Pump
{
    [System.Serializable]
    public class CoolitPumpSettings : BasePumpSettings
    {
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("mode")]
        public CoolitPumpMode Mode { get; set; }

        public override bool FillDefault()
        {
            Mode = CoolitPumpMode.Quiet;
            return true;
        }
        public override bool Verify()
        {
            // Any Mode passes, including an integer that has no enum member.
            return true;
        }

        internal override BaseSettings GetAlertSettings()
        {
            return new CoolitPumpSettings()
            {
                Mode = CoolitPumpMode.Perfomance
            };
        }
    }
}
