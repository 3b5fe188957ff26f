/*
 * Serializable debug-logging settings. A new instance turns logging on and points at a fixed
 * subfolder of the machine-wide common application data folder, which ReadableSettings uses when
 * none is stored.
 */
using System;
using System.IO;

namespace CyvaVan.Common.Shared.Settings
{
    [Serializable]
    public class DebugLoggingSettings : IDebugLoggingSettings
    {
        public DebugLoggingSettings()
        {
            EnableDebugLogging = true;
            LoggingFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CLink4");
        }

        public bool EnableDebugLogging { get; set; }

        public string LoggingFolder { get; set; }
    }
}
