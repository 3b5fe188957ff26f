/*
 * Serializable implementation of IStorageMonitoringSettings with one flag, set to false by the
 * constructor so monitoring is not disabled by default.
 */
using System;

namespace CyvaVan.Common.Shared.Settings
{
    [Serializable]
    public class StorageMonitoringSettings : IStorageMonitoringSettings
    {
        public StorageMonitoringSettings()
        {
            DisableStorageMonitoring = false;
        }

        /// <inheritdoc />
        public bool DisableStorageMonitoring { get; set; }
    }
}
