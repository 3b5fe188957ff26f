/*
 * Debug logging switch plus the folder where logs go. FillDefault turns logging off and leaves the
 * folder unchanged.
 */
using System;
using System.IO;
using CyvaVan.Common.Shared.Settings;
using Newtonsoft.Json;

namespace CyvaVan.DeviceCache.Items.Settings.DebugLogging
{
    [Serializable]
    public class IntegrationDebugLoggingSettings : BaseSettings, IDebugLoggingSettings
    {
        public IntegrationDebugLoggingSettings()
        {
        }

        [JsonProperty("enabled")]
        public bool EnableDebugLogging { get; set; }

        [JsonProperty("log-folder")]
        public string LoggingFolder { get; set; }

        public override bool FillDefault()
        {
            EnableDebugLogging = false;

            return true;
        }

        public override bool Verify()
        {
            // Disabled logging always passes; enabled logging needs a non-null folder that exists
            // when Verify runs.
            return !EnableDebugLogging || (LoggingFolder != null && Directory.Exists(LoggingFolder));
        }
    }
}
