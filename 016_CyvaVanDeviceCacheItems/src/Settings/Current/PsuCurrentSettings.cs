/*
 * Rail-mode choice for a PSU, stored as a RailModeValue. FillDefault picks MultiRail, and Verify
 * accepts any value.
 */
using System;
using CyvaVan.DeviceCache.Items.Values;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.Settings.Current
{
    [Serializable]
    public class PsuCurrentSettings : BaseSettings
    {
        public PsuCurrentSettings()
        {
        }

        /// <summary>
        /// StringEnumConverter writes the enum member name, such as "MultiRail", instead of its
        /// number.
        /// </summary>
        [JsonProperty("rail-mode")]
        [JsonConverter(typeof(StringEnumConverter))]
        public RailModeValue OverCurrentProtectionMode { get; set; }

        public override bool FillDefault()
        {
            OverCurrentProtectionMode = RailModeValue.MultiRail;

            return true;
        }

        public override bool Verify()
        {
            return true;
        }
    }
}
