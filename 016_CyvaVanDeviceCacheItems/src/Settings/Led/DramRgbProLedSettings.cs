/*
 * Holds JSON-mapped settings for RGB Pro DRAM lighting: effect, speed, direction, colors,
 * geometries, temperature thresholds and an optional external temperature sensor id. Verify checks
 * that the colors and temperatures fit the chosen effect. GetExternalTemperatureBytes gets the
 * sensor reading from the external temperature service for the parent device. GetAlertSettings
 * builds a static single-color copy that keeps the layout. A separate brightness-only settings
 * class is also declared here.
 */
using System.Collections.Generic;
using CyvaVan.DeviceCache.Items.Settings.Led.Enums;
using CyvaVan.DeviceCache.Items.Devices;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.Settings.Led
{
    [System.Serializable]
    public class DramRgbProLedSettings : BaseSyncModulesDramLedSettings, ITemperatureBasedSettings
    {
        public DramRgbProLedSettings()
        {
            Colors = new List<string>();
            Temperatures = new List<int>();
            Geometries = new List<DramRgbProLedGeometry>();

            IsBrightnessOnly = false;
        }

        [JsonProperty("brightness")]
        public int Brightness { get; set; }

        [JsonProperty("mode")]
        [JsonConverter(typeof(StringEnumConverter))]
        public DramRgbLedProEffectType EffectType { get; set; }

        [JsonProperty("speed")]
        [JsonConverter(typeof(StringEnumConverter))]
        public DramRgbLedProEffectSpeed Speed { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("direction")]
        public DramRgbLedProDirection Direction { get; set; }

        [JsonProperty("random-seed")]
        public uint RandomSeed { get; set; }

        [JsonProperty("start-timestamp")]
        public float StartTimestamp { get; set; }

        [JsonProperty("colors")]
        public List<string> Colors { get; set; }

        [JsonProperty("geometries")]
        public List<DramRgbProLedGeometry> Geometries { get; set; }

        [JsonProperty("temperatures")]
        public List<int> Temperatures { get; set; }

        [JsonProperty("external-temp")]
        public string ExternalTemperatureSensor { get; set; }

        /// <summary>
        /// Not serialized; the constructor sets it to false and only code sets it otherwise.
        /// </summary>
        [JsonIgnore]
        public bool IsBrightnessOnly { get; set; }

        /// <summary>
        /// Blank or whitespace ids count as having no sensor.
        /// </summary>
        public bool HasExternalTemperatureSensor()
        {
            return !string.IsNullOrWhiteSpace(ExternalTemperatureSensor);
        }

        /// <summary>
        /// Passes this sensor id and the parent device to the external temperature service and
        /// returns only the value bytes of its result.
        /// </summary>
        public byte[] GetExternalTemperatureBytes(BaseDevice parentDevice)
        {
            return GlobalLocator.ExternalTemperatureService.GetExternalTemperature(parentDevice, ExternalTemperatureSensor).ConvertToBytesOnlyValue();
        }

        public override bool FillDefault() => false;

        /// <summary>
        /// Rainbow-style effects always pass and unknown effects fail.
        /// </summary>
        public override bool Verify()
        {
            switch (this.EffectType)
            {
                case DramRgbLedProEffectType.SpiralRainbow:
                case DramRgbLedProEffectType.RainbowWave:
                case DramRgbLedProEffectType.Rainbow:
                case DramRgbLedProEffectType.Visualizer:
                    return true;
                case DramRgbLedProEffectType.ColorShift:
                case DramRgbLedProEffectType.ColorPulse:
                case DramRgbLedProEffectType.ColorWave:
                case DramRgbLedProEffectType.Visor:
                case DramRgbLedProEffectType.Rain:
                case DramRgbLedProEffectType.Type:
                case DramRgbLedProEffectType.InsideOut:
                case DramRgbLedProEffectType.Water:
                    // An empty list is accepted, but a single color is not; for example one color
                    // with ColorWave fails.
                    return this.Colors.Count == 0 || this.Colors.Count >= 2;
                case DramRgbLedProEffectType.Temperature:
                    // Needs three colors, three non-decreasing thresholds and a sensor id. For
                    // example temperatures [30,40,50] pass, while [30,25,50] fail because the
                    // second is lower than the first.
                    return this.Colors.Count >= 3 && this.Temperatures.Count >= 3 && this.Temperatures[1] >= this.Temperatures[0] && this.Temperatures[2] >= this.Temperatures[1] && this.HasExternalTemperatureSensor();
                case DramRgbLedProEffectType.Static:
                    return this.Colors.Count >= 1;
                case DramRgbLedProEffectType.Marquee:
                case DramRgbLedProEffectType.Sequential:
                case DramRgbLedProEffectType.Stack:
                    // This accepts any list, empty or not.
                    return this.Colors.Count == 0 || this.Colors.Count >= 1;
                default:
                    return false;
            }
        }

        public override bool IsRelated(BaseSettings settings) => settings is DramRgbProLedSettings && this.CheckSyncModulesIntersect(settings);

        /// <summary>
        /// The alert copy is Static with one color and keeps Brightness. It shares the Geometries
        /// and SyncModules objects with this instance; speed, direction and temperatures take their
        /// defaults.
        /// </summary>
        internal override BaseSettings GetAlertSettings(string color)
        {
            return new DramRgbProLedSettings()
            {
                EffectType = DramRgbLedProEffectType.Static, 
                Colors = new List<string>() { color },
                Geometries = this.Geometries,
                Brightness = this.Brightness,
                SyncModules = this.SyncModules
            };
        }
    }

    /// <summary>
    /// Adds no members beyond BaseBrightnessSettings.
    /// </summary>
    [System.Serializable]
    public class DramRgbProLedBrightnessSettings : BaseBrightnessSettings
    {
        public DramRgbProLedBrightnessSettings()
        {
        }
    }
}
