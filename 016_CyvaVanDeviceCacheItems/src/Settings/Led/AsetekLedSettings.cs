/*
 * Holds an Asetek LED's colour, warning colour and warning temperature as mapped to JSON; it fills
 * defaults, checks the temperature, and builds the alert override.
 */
using CyvaVan.DeviceCache.Items.Settings.Led.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.Settings.Led
{
    [System.Serializable]
    public class AsetekLedSettings : BaseLedSettings
    {
        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("warning-color")]
        public string WarningColor { get; set; }

        [JsonProperty("temperature")]
        public float Temperature { get; set; }

        public override bool FillDefault()
        {
            Color = "#ffffff";
            WarningColor = "#ff0000";
            Temperature = 45;
            return true;
        }
        public override bool Verify()
        {
            // Passes whenever WarningColor is null or empty. Only when a warning colour is set
            // must Temperature lie in 0–100, and Color is never checked.
            return string.IsNullOrEmpty(WarningColor) || (Temperature >= 0 && Temperature <= 100);
        }

        internal override BaseSettings GetAlertSettings(string color)
        {
            return new AsetekLedSettings()
            {
                Color = color
            };
        }
    }
}
