/*
 * Pump settings with a mode serialized by name. Balanced is the default, every mode passes Verify,
 * and the alert settings are a new instance in Performance.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.Settings.Pump
{
    [System.Serializable]
    public class PlatinumPumpSettings : BasePumpSettings
    {
        public PlatinumPumpSettings()
        {
        }

        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("mode")]
        public PlatinumPumpMode Mode { get; set; }

        public override bool FillDefault()
        {
            Mode = PlatinumPumpMode.Balanced;
            return true;
        }

        public override bool Verify()
        {
            return true;
        }

        internal override BaseSettings GetAlertSettings()
        {
            return new PlatinumPumpSettings() { Mode = PlatinumPumpMode.Performance };
        }
    }
}
