/*
 * Platinum LED settings that add a fan type, serialized under "fan-type" as an enum name.
 */
using CyvaVan.DeviceCache.Items.Settings.Led.Enums;
using CyvaVan.DeviceCache.Items.Values;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.Settings.Led
{
    [System.Serializable]
    public class PlatinumLedSettings : BasePlatinumLedSettings
    {
        public PlatinumLedSettings()
        {
        }

        [JsonProperty("fan-type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PlatinumLedFanType FanType { get; set; }

        /// <summary>
        /// Sets brightness 100, SpiralRainbow, ML fan, medium speed and forward direction, then
        /// reports true; Colors is left as it was.
        /// </summary>
        public override bool FillDefault()
        {
            Brightness = 100;
            EffectType = PlatinumLedMode.SpiralRainbow;
            FanType = PlatinumLedFanType.MlFan;
            Speed = PlatinumLedModeSpeed.Medium;
            Direction = PlatinumLedModeDirection.Forward;
            return true;
        }

        /// <summary>
        /// The alert copy keeps fan type and brightness but forces one static color; speed and
        /// direction take their enum defaults.
        /// </summary>
        internal override BaseSettings GetAlertSettings(string color)
        {
            return new PlatinumLedSettings()
            {
                FanType = this.FanType,
                EffectType = PlatinumLedMode.StaticColor,
                Colors = new System.Collections.Generic.List<string>() { color },
                Brightness = this.Brightness
            };
        }
    }
}
