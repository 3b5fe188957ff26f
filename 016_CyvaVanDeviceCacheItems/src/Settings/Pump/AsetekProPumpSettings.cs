/*
 * Pump settings with a mode serialized by name. FillDefault picks Balanced, Verify accepts any
 * mode, and the alert settings are a new instance set to Perfomance.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.Settings.Pump
{
    [System.Serializable]
    public class AsetekProPumpSettings : BasePumpSettings
    {
        public AsetekProPumpSettings()
        {
        }

        [JsonProperty("mode")]
        [JsonConverter(typeof(StringEnumConverter))]
        public AsetekProPumpMode Mode { get; set; }

        public override bool FillDefault()
        {
            Mode = AsetekProPumpMode.Balanced;
            return true;
        }

        public override bool Verify()
        {
            return true;
        }

        internal override BaseSettings GetAlertSettings()
        {
            return new AsetekProPumpSettings()
            {
                Mode = AsetekProPumpMode.Perfomance
            };
        }
    }
}
