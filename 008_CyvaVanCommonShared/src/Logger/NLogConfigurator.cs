/*
 * Base class for NLog setup. Subclasses build the LoggingConfiguration, and Configure installs it
 * into the global LogManager. ChangeSettings just reruns Configure, so changes made to the shared
 * settings object take effect. GetFileName places a log name under the common application data
 * folder, or returns an empty string while debug logging is off.
 */
using System;
using System.IO;
using CyvaVan.Common.Shared.Settings;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace CyvaVan.Common.Shared.Logger
{
    public abstract class NLogConfigurator
    {
        /// <summary>
        /// 104857600 bytes is 100 × 1024 × 1024, that is 100 MiB.
        /// </summary>
        public const int ArchiveAboveSize = 104857600;
        public const int MaxArchiveFiles = 1;
        private readonly IContainsDebugLoggingSettings settings;

        protected NLogConfigurator(IContainsDebugLoggingSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Returns settings that will be used by <see cref="LogManager"/>
        /// </summary>
        /// <returns>Logging configuration for <see cref="LogManager"/></returns>
        protected abstract LoggingConfiguration PrepareConfiguration();

        public IContainsDebugLoggingSettings Settings
        {
            get
            {
                return settings;
            }
        }

        public string DefaultPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                    "Elmetec\\CUE4\\Service logs");
            }
        }

        /// <summary>
        /// Applies the prepared logging configuration to <see cref="LogManager"/>.
        /// </summary>
        public void Configure()
        {
            // Assigning the configuration makes NLog apply it at once, replacing whatever
            // configuration was there before.
            LogManager.Configuration = PrepareConfiguration();

            // NLog then swallows its own internal errors instead of rethrowing them into the
            // calling code.
            LogManager.ThrowExceptions = false;
        }

        /// <summary>
        /// Re-runs the configuration process.
        /// </summary>
        public void ChangeSettings()
        {
            Configure();
        }

        public string GetFileName(string filename)
        {
            if(!Settings.DebugLogging.EnableDebugLogging)
            {
                // Callers get an empty name, not a path, whenever debug logging is disabled.
                return string.Empty;
            }

            return Path.Combine(DefaultPath, filename);
        }
    }
}
