/*
 * Fan settings for one device family, in two parts: an extension that maps its own mode enum onto
 * the shared ConfigurableFanMode, and the serialized settings class. Verify checks only the fields
 * the chosen mode uses: percentage for fixed-percent, rpm for fixed-rpm, and the two seven-point
 * lists for a custom curve. FillDefault picks Balanced, GetAlertSettings yields a separate
 * Max-mode object, and the external-sensor members fetch a reading for a parent device through
 * GlobalLocator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.DeviceCache.Items.Devices;
using CyvaVan.DeviceCache.Items.Settings.Fan.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.Settings.Fan.Enums
{
    internal static class AsetekProFanModeExt
    {
        /// <summary>
        /// Each named mode maps one to one; Default and any unnamed value fall through to
        /// FanModeDefault.
        /// </summary>
        internal static ConfigurableFanMode ToConfigurableFanMode(this AsetekProFanMode mode)
        {
            switch (mode)
            {
                case AsetekProFanMode.Balanced:
                    return ConfigurableFanMode.FanModeBalanced;
                case AsetekProFanMode.Custom:
                    return ConfigurableFanMode.FanModeCustom;
                case AsetekProFanMode.FixedPercentage:
                    return ConfigurableFanMode.FanModeFixed;
                case AsetekProFanMode.FixedRpm:
                    return ConfigurableFanMode.FanModeFixedRpm;
                case AsetekProFanMode.Max:
                    return ConfigurableFanMode.FanModeMax;
                case AsetekProFanMode.Performance:
                    return ConfigurableFanMode.FanModePerformance;
                case AsetekProFanMode.Quiet:
                    return ConfigurableFanMode.FanModeQuiet;
                case AsetekProFanMode.ZeroRpm:
                    return ConfigurableFanMode.FanModeZeroRpm;
            }

            return ConfigurableFanMode.FanModeDefault;
        }
    }
}

namespace CyvaVan.DeviceCache.Items.Settings.Fan
{
    [Serializable]
    public class AsetekProFanSettings : BaseFanSettings, ITemperatureBasedSettings
    {
        public AsetekProFanSettings()
        {
            // Lists exist from construction, so Custom-mode Count checks work on a fresh instance.
            PointsPercents = new List<int>();
            PointsTemperatures = new List<int>();
        }

        [JsonProperty("mode")]
        [JsonConverter(typeof(StringEnumConverter))]
        public AsetekProFanMode Mode { get; set; }

        /// <summary>
        /// Read only in FixedPercentage mode, where Verify requires 0 to 100.
        /// </summary>
        [JsonProperty("percents")]
        public int Percents { get; set; }

        [JsonProperty("rpm")]
        public int Rpm { get; set; }

        /// <summary>
        /// Custom mode requires exactly seven entries here, each at least 0, with no upper bound
        /// checked.
        /// </summary>
        [JsonProperty("points-percents")]
        public List<int> PointsPercents { get; set; }

        /// <summary>
        /// Custom mode requires exactly seven entries here, each within 0 to 100.
        /// </summary>
        [JsonProperty("points-temperatures")]
        public List<int> PointsTemperatures { get; set; }

        /// <summary>
        /// Sensor identifier; null or whitespace means no external sensor is used.
        /// </summary>
        [JsonProperty("external-temp")]
        public string ExternalTemperatureSensor { get; set; }

        /// <summary>
        /// Sets only Mode; Percents, Rpm, the lists and the sensor keep their current values.
        /// </summary>
        public override bool FillDefault()
        {
            Mode = AsetekProFanMode.Balanced;

            return true;
        }

        public override bool Verify()
        {
            switch (Mode)
            {
                // Modes needing no extra data pass without checking other fields.
                case AsetekProFanMode.Default:
                case AsetekProFanMode.ZeroRpm:
                case AsetekProFanMode.Quiet:
                case AsetekProFanMode.Balanced:
                case AsetekProFanMode.Performance:
                case AsetekProFanMode.Max:
                    break;
                case AsetekProFanMode.FixedPercentage:
                    return Percents >= 0 && Percents <= 100;
                case AsetekProFanMode.FixedRpm:
                    return Rpm >= 0;
                case AsetekProFanMode.Custom:
                    // Example: seven percents of 20, 30, 40, 60, 80, 100, 150 with temperatures 25
                    // to 85 pass; a 101 temperature or a six-entry list fails.
                    if (PointsPercents.Count == 7 && PointsTemperatures.Count == 7)
                    {
                        if (PointsPercents.All(r => r >= 0))
                        {
                            return PointsTemperatures.All(t => t >= 0 && t <= 100);
                        }
                    }
                    return false;
                default:
                    return false;
            }

            return true;
        }

        public bool HasExternalTemperatureSensor()
        {
            return !string.IsNullOrWhiteSpace(ExternalTemperatureSensor);
        }

        public byte[] GetExternalTemperatureBytes(BaseDevice parentDevice)
        {
            // Asks the external temperature service for the named sensor's reading on behalf of
            // parentDevice and converts it to bytes.
            return GlobalLocator.ExternalTemperatureService.GetExternalTemperature(parentDevice, ExternalTemperatureSensor).ConvertToBytes();
        }

        internal override BaseSettings GetAlertSettings()
        {
            // New object in Max mode; its other fields stay at zero or empty lists, which Verify
            // accepts because Max needs none of them.
            return new AsetekProFanSettings
            {
                Mode = AsetekProFanMode.Max
            };
        }
    }
}
