/*
 * Serializable cooling-logging setting. A new instance has logging enabled, and ReadableSettings
 * uses that when no setting is stored.
 */
using System;

namespace CyvaVan.Common.Shared.Settings
{
    [Serializable]
    public class CoolingLoggingSettings : ICoolingLoggingSettings
    {
        public CoolingLoggingSettings()
        {
            Enabled = true;
        }

        public bool Enabled { get; set; }
    }
}
