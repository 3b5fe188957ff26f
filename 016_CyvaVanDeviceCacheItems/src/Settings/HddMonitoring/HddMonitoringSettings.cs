/*
 * Holds one storage-monitoring switch, serialized as "disable"; the defaults turn monitoring off.
 */
namespace CyvaVan.DeviceCache.Items.Settings.HddMonitoring
{
    using System;
    using Newtonsoft.Json;

    [Serializable]
    public class HddMonitoringSettings : BaseSettings
    {

            /// <summary>
        /// Gets or sets whether storage monitoring is disabled.
        /// </summary>
        [JsonProperty("disable")]
        public bool DisableStorageMonitoring { get; set; }

        public override bool FillDefault()
        {
            this.DisableStorageMonitoring = true;
            return true;
        }

        public override bool Verify()
        {
            // Either boolean value is accepted, so verification never fails.
            return true;
        }
    }
}
