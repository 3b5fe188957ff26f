/*
 * Fan settings for another device family, with three modes: Default, Max and a fixed percentage.
 * The extension maps only Max and FixedPercentage onto ConfigurableFanMode, and everything else
 * becomes FanModeDefault. Verify checks Percents only in fixed-percent mode. GetAlertSettings
 * returns a separate object forced to Max.
 */
using System;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.DeviceCache.Items.Settings.Fan.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.Settings.Fan.Enums
{
    internal static class CujoFanModeExt
    {
        /// <summary>
        /// Default has no case here and reaches the fallback, so it still maps to FanModeDefault.
        /// </summary>
        internal static ConfigurableFanMode ToConfigurableFanMode(this CujoFanMode mode)
        {
            switch (mode)
            {
                case CujoFanMode.FixedPercentage:
                    return ConfigurableFanMode.FanModeFixed;
                case CujoFanMode.Max:
                    return ConfigurableFanMode.FanModeMax;
            }

            return ConfigurableFanMode.FanModeDefault;
        }
    }
}

namespace CyvaVan.DeviceCache.Items.Settings.Fan
{
    [Serializable]
    public class CujoFanSettings : BaseFanSettings
    {
        public CujoFanSettings()
        {
        }

        [JsonProperty("mode")]
        [JsonConverter(typeof(StringEnumConverter))]
        public CujoFanMode Mode { get; set; }

        [JsonProperty("percents")]
        public int Percents { get; set; }

        public override bool FillDefault()
        {
            // Only Mode changes; Percents keeps its value.
            Mode = CujoFanMode.Default;
            
            return true;
        }

        /// <summary>
        /// Default and Max pass outright; FixedPercentage needs 0 to 100, so 100 passes and 101
        /// fails; any other value fails.
        /// </summary>
        public override bool Verify()
        {
            switch (Mode)
            {
                case CujoFanMode.Default:
                case CujoFanMode.Max:
                    break;
                case CujoFanMode.FixedPercentage:
                    return Percents >= 0 && Percents <= 100;
                default:
                    return false;
            }

            return true;
        }

        internal override BaseSettings GetAlertSettings()
        {
            // Fresh Max-mode object; Percents stays 0, which Max ignores.
            return new CujoFanSettings
            {
                Mode = CujoFanMode.Max
            };
        }
    }
}
