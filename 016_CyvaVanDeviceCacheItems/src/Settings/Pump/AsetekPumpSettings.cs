/*
 * Settings for an Asetek pump that hold only the mode, which is written to JSON as the enum's
 * name. Defaults set Quiet mode, Verify accepts every value, and the alert settings are a new
 * instance in Perfomance mode.
 */
using CyvaVan.DeviceCache.Items.Sensors;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.Settings.Pump
{
    using Serializable = System.SerializableAttribute;

    [Serializable]
    public class AsetekPumpSettings : BasePumpSettings
    {
        [JsonProperty("mode")]
        [JsonConverter(typeof(StringEnumConverter))]
        public AsetekPumpMode Mode { get; set; }

        public AsetekPumpSettings() :base()
        {
        }

        public override bool FillDefault()
        {
            Mode = AsetekPumpMode.Quiet;

            return true;
        }

        public override bool Verify()
        {
            return true;
        }

        internal override BaseSettings GetAlertSettings()
        {
            return new AsetekPumpSettings()
            {
                Mode = AsetekPumpMode.Perfomance
            };
        }
    }
}
