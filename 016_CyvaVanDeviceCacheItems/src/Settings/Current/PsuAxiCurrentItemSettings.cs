/*
 * Over-current protection settings for a PSU output, with an on/off flag and an integer limit
 * serialized under short JSON keys.
 */
using System;
using Newtonsoft.Json;

namespace CyvaVan.DeviceCache.Items.Settings.Current
{
    [Serializable]
    public class PsuAxiCurrentItemSettings : BaseSettings
    {
        public PsuAxiCurrentItemSettings()
        {
        }

        [JsonProperty("ocp-enabled")]
        public bool OverCurrentProtectionEnabled { get; set; }

        [JsonProperty("ocp-limit")]
        public int OverCurrentProtectionLimit { get; set; }

        public override bool FillDefault()
        {
            OverCurrentProtectionEnabled = true;
            // Default limit sits exactly at the ceiling Verify enforces, so defaults verify; with
            // protection disabled, any limit passes, even above 40.
            OverCurrentProtectionLimit = 40;

            return true;
        }

        public override bool Verify()
        {
            if (OverCurrentProtectionEnabled && OverCurrentProtectionLimit > 40)
            {
                return false;
            }

            return true;
        }
    }
}
