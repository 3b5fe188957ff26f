using CyvaVan.DeviceCache.Items.Settings.Led.Enums;
using CyvaVan.DeviceCache.Items.Devices;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace CyvaVan.DeviceCache.Items.Settings.Led
{
    /// <summary>
    /// BasePlatinumLedSettings class implements base class of settings for Platinum devices LED.
    /// </summary>
    [Serializable]
    public abstract class BasePlatinumLedSettings : BaseLedSettings, ITemperatureBasedSettings
    {
        /// <summary>
        /// Brightness of the LED (0 - 100).
        /// </summary>
        [JsonProperty("brightness")]
        public int Brightness { get; set; }

        /// <summary>
        /// Constructor for the BasePlatinumLedSettings
        /// </summary>
        public BasePlatinumLedSettings()
        {
            // Both lists start empty rather than null, so Verify can read Count even when the JSON
            // leaves them out.
            Colors = new List<string>();
            Temperatures = new List<int>();
        }

        /// <summary>
        /// Type of LED effect to set.
        /// </summary>
        [JsonProperty("mode")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PlatinumLedMode EffectType { get; set; }

        /// <summary>
        /// Speed of the effect.
        /// </summary>
        [JsonProperty("speed")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PlatinumLedModeSpeed Speed { get; set; }

        /// <summary>
        /// Direction of the effect.
        /// </summary>
        [JsonProperty("direction")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PlatinumLedModeDirection Direction { get; set; }

        /// <summary>
        /// List of colors.
        /// </summary>
        [JsonProperty("colors")]
        public List<string> Colors { get; set; }

        /// <summary>
        /// List of temperatures for overheat reactive effect.
        /// Should be 3.
        /// </summary>
        [JsonProperty("temperatures")]
        public List<int> Temperatures { get; set; }

        /// <summary>
        /// Sends setting using external temperature.
        /// </summary>
        [JsonProperty("external-temp")]
        public string ExternalTemperatureSensor { get; set; }

        /// <summary>
        /// Checks if has an external temperature.
        /// </summary>
        /// <returns>True if a external temperature is defined; otherwise, false.</returns>
        public bool HasExternalTemperatureSensor()
        {
            // A whitespace-only name counts as no sensor, so Reactive mode fails Verify for it.
            return !string.IsNullOrWhiteSpace(ExternalTemperatureSensor);
        }

        /// <summary>
        /// Gets external temperature bytes.
        /// </summary>
        /// <param name="parentDevice">The parent device needed to perform lookup.</param>
        /// <returns>The bytes that represent the setting.</returns>
        public byte[] GetExternalTemperatureBytes(BaseDevice parentDevice)
        {
            // The temperature is looked up at call time through the shared service for the given
            // parent device.
            return GlobalLocator.ExternalTemperatureService.GetExternalTemperature(parentDevice, ExternalTemperatureSensor).ConvertToBytes();
        }

        /// <summary>
        /// Checks if settings are valid.
        /// </summary>
        public override bool Verify()
        {
            // Any mode not listed here, including unknown enum values, fails validation.
            switch (EffectType)
            {
                case PlatinumLedMode.Blink:
                case PlatinumLedMode.ColorPulse:
                case PlatinumLedMode.ColorWarp:
                case PlatinumLedMode.Rainbow:
                case PlatinumLedMode.RainbowWave:
                case PlatinumLedMode.SpiralRainbow:
                    return true;
                case PlatinumLedMode.StaticColor:
                case PlatinumLedMode.Marquee:
                    // These modes need at least one colour to show.
                    return Colors.Count >= 1;
                case PlatinumLedMode.Clock:
                    // This accepts any colour count, so Clock never fails on colours.
                    return Colors.Count == 0 || Colors.Count >= 1;
                case PlatinumLedMode.Arc:
                case PlatinumLedMode.ColorShift:
                case PlatinumLedMode.ColorWave:
                case PlatinumLedMode.Heartbeat:
                case PlatinumLedMode.Visor:
                case PlatinumLedMode.Rain:
                    // These modes take either no colours or at least two; exactly one colour is
                    // rejected.
                    return Colors.Count == 0 || Colors.Count >= 2;
                case PlatinumLedMode.Reactive:
                    // Reactive needs three colours, three strictly rising thresholds and an
                    // external sensor; for example 40, 60, 80 passes, but 40, 40, 80 fails. The
                    // Count checks come first so the indexing never goes out of range.
                    return Colors.Count >= 3 && Temperatures.Count >= 3 && Temperatures[1] > Temperatures[0] &&
                           Temperatures[2] > Temperatures[1] && HasExternalTemperatureSensor();
                default:
                    return false;
            }
        }
    }
}
