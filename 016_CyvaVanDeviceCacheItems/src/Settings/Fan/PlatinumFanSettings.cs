/*
 * Fan settings for another device family, with a fixed-percent, fixed-rpm or seven-point custom
 * curve mode, plus preset modes that need no data. Verify checks only the fields the chosen mode
 * uses and rejects modes it does not name. An optional external sensor id lets the curve follow
 * another sensor; the parent-device overload of HasExternalTemperatureSensor ignores sensors whose
 * id begins with the parent's own Id. GetAlertSettings supplies a separate Max-mode object, and
 * the extension at the end maps the mode onto the shared ConfigurableFanMode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.DeviceCache.Items.Devices;
using CyvaVan.DeviceCache.Items.Settings.Fan.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.Settings.Fan
{
    [Serializable]
    public class PlatinumFanSettings : BaseFanSettings, ITemperatureBasedSettings
    {
        public PlatinumFanSettings()
        {
            // Lists exist from construction, so Custom-mode Count checks work on a fresh instance.
            PointsPercents = new List<int>();
            PointsTemperatures = new List<int>();
        }

        [JsonProperty("mode")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PlatinumFanMode Mode { get; set; }

        /// <summary>
        /// Read only in FixedPercentage mode, where Verify requires 0 to 100.
        /// </summary>
        [JsonProperty("percents")]
        public int Percents { get; set; }

        /// <summary>
        /// Read only in FixedRpm mode; Verify checks only that it is not negative.
        /// </summary>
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

        [JsonProperty("external-temp")]
        public string ExternalTemperatureSensor { get; set; }

        /// <summary>
        /// Sets only Mode; other fields keep their current values.
        /// </summary>
        public override bool FillDefault()
        {
            Mode = PlatinumFanMode.Balanced;

            return true;
        }

        public override bool Verify()
        {
            // Only the eight modes named in this switch can pass; any other value returns false.
            switch (Mode)
            {
                case PlatinumFanMode.ZeroRpm:
                case PlatinumFanMode.Quiet:
                case PlatinumFanMode.Balanced:
                case PlatinumFanMode.Performance:
                case PlatinumFanMode.Max:
                    break;
                case PlatinumFanMode.FixedPercentage:
                    return Percents >= 0 && Percents <= 100;
                case PlatinumFanMode.FixedRpm:
                    return Rpm >= 0;
                case PlatinumFanMode.Custom:
                    // Both lists must have seven entries; then all percents must be at least 0 and
                    // all temperatures within 0 to 100. A temperature of -1 or 101, or a count of
                    // 6, gives false.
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
            // Null, empty or whitespace ids count as no sensor.
            return !string.IsNullOrWhiteSpace(ExternalTemperatureSensor);
        }

        public bool HasExternalTemperatureSensor(BaseDevice parentDevice)
        {
            // Example: parent Id "dev1" with sensor "dev1/temp0" gives false, while sensor
            // "dev2/temp0" gives true. parentDevice must be non-null when a sensor id is set.
            return HasExternalTemperatureSensor() && !ExternalTemperatureSensor.StartsWith(parentDevice.Id);
        }

        public byte[] GetExternalTemperatureBytes(BaseDevice parentDevice)
        {
            // Asks the external temperature service for the named sensor's reading on behalf of
            // parentDevice and converts it to bytes.
            return GlobalLocator.ExternalTemperatureService.GetExternalTemperature(parentDevice, ExternalTemperatureSensor).ConvertToBytes();
        }

        internal override BaseSettings GetAlertSettings()
        {
            // Fresh Max-mode object; zero values and empty lists pass Verify because Max needs
            // none of them.
            return new PlatinumFanSettings
            {
                Mode = PlatinumFanMode.Max
            };
        }
    }
}

namespace CyvaVan.DeviceCache.Items.Settings.Fan.Enums
{
    internal static class PlatinumFanModeExt
    {
        /// <summary>
        /// Each of the eight named modes maps one to one; any other value falls through to
        /// FanModeDefault.
        /// </summary>
        internal static CyvaVan.Common.Shared.Settings.ConfigurableFanMode ToConfigurableFanMode(this PlatinumFanMode mode)
        {
            switch (mode)
            {
                case PlatinumFanMode.Balanced:
                    return CyvaVan.Common.Shared.Settings.ConfigurableFanMode.FanModeBalanced;
                case PlatinumFanMode.Custom:
                    return CyvaVan.Common.Shared.Settings.ConfigurableFanMode.FanModeCustom;
                case PlatinumFanMode.FixedPercentage:
                    return CyvaVan.Common.Shared.Settings.ConfigurableFanMode.FanModeFixed;
                case PlatinumFanMode.FixedRpm:
                    return CyvaVan.Common.Shared.Settings.ConfigurableFanMode.FanModeFixedRpm;
                case PlatinumFanMode.Max:
                    return CyvaVan.Common.Shared.Settings.ConfigurableFanMode.FanModeMax;
                case PlatinumFanMode.Performance:
                    return CyvaVan.Common.Shared.Settings.ConfigurableFanMode.FanModePerformance;
                case PlatinumFanMode.Quiet:
                    return CyvaVan.Common.Shared.Settings.ConfigurableFanMode.FanModeQuiet;
                case PlatinumFanMode.ZeroRpm:
                    return CyvaVan.Common.Shared.Settings.ConfigurableFanMode.FanModeZeroRpm;
            }

            return CyvaVan.Common.Shared.Settings.ConfigurableFanMode.FanModeDefault;
        }
    }
}
