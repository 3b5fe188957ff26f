/*
 * Single on/off switch for cooling logging, on by default because the constructor calls
 * FillDefault. A deserialized object missing "enabled" keeps true.
 */
using System;
using CyvaVan.Common.Shared.Settings;
using Newtonsoft.Json;

namespace CyvaVan.DeviceCache.Items.Settings.DebugLogging
{
    [Serializable]
    public class IntegrationCoolingLoggingSettings : BaseSettings, ICoolingLoggingSettings
    {
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        public IntegrationCoolingLoggingSettings()
        {
            FillDefault();
        }

        public override bool FillDefault()
        {
            Enabled = true;

            return true;
        }

        public override bool Verify()
        {
            return true;
        }
    }
}
