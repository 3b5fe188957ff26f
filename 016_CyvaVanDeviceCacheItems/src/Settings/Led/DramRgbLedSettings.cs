/*
 * Holds JSON-mapped LED settings for two kinds of DRAM module, with enums written as names. Verify
 * checks the color count needed by the selected mode. IsRelated matches settings of the same class
 * whose sync modules intersect. GetAlertSettings builds a static alert color for RGB modules and
 * returns the single-color settings unchanged.
 */
using CyvaVan.DeviceCache.Items.Settings.Led.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace CyvaVan.DeviceCache.Items.Settings.Led
{
    [System.Serializable]
    public class DramRgbLedSettings : BaseDramLedSettings
    {
        public DramRgbLedSettings()
        {
            Colors = new List<string>();
        }


        [JsonProperty("mode")]
        [JsonConverter(typeof(StringEnumConverter))]
        public DramRgbLedMode Mode { get; set; }

        [JsonProperty("brightness")]
        public int Brightness { get; set; }

        [JsonProperty("speed")]
        public int Speed { get; set; }

        [JsonProperty("colors")]
        public List<string> Colors { get; set; }

        /// <summary>
        /// Returns false without changing any property.
        /// </summary>
        public override bool FillDefault() => false;

        /// <summary>
        /// Rainbow needs no colors, ColorPulse and Static need at least one, ColorShift needs two.
        /// Any other mode fails; for example ColorShift with one color returns false.
        /// </summary>
        public override bool Verify()
        {
            switch (Mode)
            {
                case DramRgbLedMode.Rainbow:
                    return true;
                case DramRgbLedMode.ColorPulse:
                    return Colors.Count >= 1;
                case DramRgbLedMode.ColorShift:
                    return Colors.Count >= 2;
                case DramRgbLedMode.Static:
                    return Colors.Count >= 1;
                default:
                    return false;
            }
        }

        public override bool IsRelated(BaseSettings settings) => settings is DramRgbLedSettings && CheckSyncModulesIntersect(settings);

        /// <summary>
        /// The alert copy shows one static color and keeps Brightness. It shares the same
        /// SyncModules object, so it targets the same modules. Speed is left at 0.
        /// </summary>
        internal override BaseSettings GetAlertSettings(string color)
        {
            return new DramRgbLedSettings()
            {
                Mode = DramRgbLedMode.Static,
                Colors = new List<string>() { color },
                Brightness = this.Brightness,
                SyncModules = this.SyncModules
            };
        }
    }

    [System.Serializable]
    public class DramSingleLedSettings : BaseDramLedSettings
    {
        public DramSingleLedSettings()
        {
        }

        [JsonProperty("mode")]
        [JsonConverter(typeof(StringEnumConverter))]
        public DramSingleLedMode Mode { get; set; }

        [JsonProperty("speed")]
        public int Speed { get; set; }

        [JsonProperty("brightness")]
        public int Brightness { get; set; }

        public override bool FillDefault() => false;

        public override bool Verify() => true;

        public override bool IsRelated(BaseSettings settings) => settings is DramSingleLedSettings && CheckSyncModulesIntersect(settings);

        /// <summary>
        /// Returns this same instance, so an alert leaves single-color DRAM settings exactly as
        /// they were.
        /// </summary>
        internal override BaseSettings GetAlertSettings(string color)
        {
            return this;
        }
    }
}
