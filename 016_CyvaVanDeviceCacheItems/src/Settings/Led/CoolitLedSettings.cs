/*
 * Holds a Coolit LED's mode, colour list and temperature thresholds as mapped to JSON, checks that
 * each mode has enough entries, and supplies a one-colour Static override for alerts. Verify sets
 * only minimum counts, so extra colours or temperatures are allowed. A named external sensor is
 * read through the ExternalTemperatureService that GlobalLocator resolves, and the reading is
 * converted to bytes.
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
    public class CoolitLedSettings : BaseLedSettings, ITemperatureBasedSettings
    {
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("mode")]
        public CoolitLedMode Mode { get; set; }

        [JsonProperty("colors")]
        public List<string> Colors { get; set; }

        [JsonProperty("temperatures")]
        public List<float> Temperatures { get; set; }

        [JsonProperty("external-temp")]
        public string ExternalTemperatureSensor { get; set; }

        public CoolitLedSettings()
        {
            this.Colors = new List<string>();
            this.Temperatures = new List<float>();
        }

        public override bool FillDefault()
        {
            this.Mode = CoolitLedMode.Static;
            this.Colors = new List<string> { "#00ff00" };
            // Both lists are replaced rather than cleared, so any entries read in from JSON before
            // this call are dropped, and Verify then sees one colour in Static mode.
            this.Temperatures = new List<float>();
            return true;
        }

        public override bool Verify()
        {
            switch (Mode)
            {
                case CoolitLedMode.Static:
                    return Colors.Count >= 1;
                case CoolitLedMode.TwoColors:
                    return Colors.Count >= 2;
                case CoolitLedMode.FourColors:
                    return Colors.Count >= 4;
                case CoolitLedMode.Temperature:
                    // Temperature mode needs at least three colours and three thresholds, each
                    // threshold in 0–100. The colour count is not matched to the threshold count,
                    // so five colours with three thresholds pass.
                    return Colors.Count >= 3 && Temperatures.Count >= 3 && Temperatures.All(t => t >= 0 && t <= 100);
                default:
                    return false;
            }
        }

        public bool HasExternalTemperatureSensor()
        {
            return !string.IsNullOrWhiteSpace(ExternalTemperatureSensor);
        }

        public byte[] GetExternalTemperatureBytes(BaseDevice parentDevice)
        {
            var result = GlobalLocator.ExternalTemperatureService.GetExternalTemperature(parentDevice, ExternalTemperatureSensor);
            return result.ConvertToBytes();
        }

        internal override BaseSettings GetAlertSettings(string color)
        {
            return new CoolitLedSettings()
            {
                Mode = CoolitLedMode.Static,
                Colors = new List<string> { color }
            };
        }
    }
}
