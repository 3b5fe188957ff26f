/*
 * Keeps three logging settings objects and tells the NLog configurator when they change.
 * Debug-logging and service-interaction settings share one SettingsStore and cooling settings use
 * a second one. Each getter returns the stored object for its key, or a fresh default instance
 * when the key is absent. The debug and cooling setters write to their store and then call
 * NLogConfigurator.ChangeSettings; the service-interaction setter only writes. DebugLoggingRemove
 * deletes the log files while both logging flags are temporarily off.
 */
using System;
using System.Linq;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.DeviceCache.Items.Settings.DebugLogging;
using CyvaVan.Common.Shared.Logger;

namespace CyvaVan.DeviceCache.Services
{
    public class DebugLoggingService : IContainsDebugLoggingSettings, IContainsDebugLoggingServiceInteractionSettings
    {
        private const string DebugLoggingKey = "DebugLogging";
        private const string DebugLoggingServiceInteractionKey = "DebugLoggingServiceInteraction";
        private const string CoolingLoggingKey = "CoolingLogging";
        /// <summary>
        /// Holds both the DebugLogging and DebugLoggingServiceInteraction entries under separate
        /// keys; cooling settings live in coolingLoggingSettings.
        /// </summary>
        private readonly SettingsStore debugLoggingSettings = new SettingsStore("DebugLogging.");
        private readonly SettingsStore coolingLoggingSettings = new SettingsStore("CoolingLogging.");

        public DebugLoggingService()
        {
        }

        public IDebugLoggingSettings DebugLogging
        {
            get
            {
                if (debugLoggingSettings.Contains(DebugLoggingKey))
                {
                    // The as cast yields null if the stored object under this key is of another
                    // type.
                    return debugLoggingSettings.GetSettings(DebugLoggingKey) as IntegrationDebugLoggingSettings;
                }
                return new IntegrationDebugLoggingSettings();
            }
        }

        public IDebugLoggingServiceInteractionSettings DebugLoggingServiceInteraction
        {
            get
            {
                if (debugLoggingSettings.Contains(DebugLoggingServiceInteractionKey))
                {
                    return debugLoggingSettings.GetSettings(DebugLoggingServiceInteractionKey) as DebugLoggingServiceInteractionSettings;
                }
                return new DebugLoggingServiceInteractionSettings();
            }
        }

        public ICoolingLoggingSettings CoolingLogging
        {
            get
            {
                if (coolingLoggingSettings.Contains(CoolingLoggingKey))
                {
                    return coolingLoggingSettings.GetSettings(CoolingLoggingKey) as IntegrationCoolingLoggingSettings;
                }
                return new IntegrationCoolingLoggingSettings();
            }
        }

        internal void SetDebugLoggingSettings(IntegrationDebugLoggingSettings settings)
        {
            debugLoggingSettings.SetSettings(DebugLoggingKey, settings);
            GlobalLocator.NLogConfigurator.ChangeSettings();
        }

        /// <summary>
        /// Unlike the other two setters this does not call ChangeSettings, so NLog is not
        /// reconfigured by this change.
        /// </summary>
        internal void SetDebugLoggingServiceInteractionSettings(DebugLoggingServiceInteractionSettings settings)
        {
            debugLoggingSettings.SetSettings(DebugLoggingServiceInteractionKey, settings);
        }

        internal void SetCoolingLoggingSettings(IntegrationCoolingLoggingSettings settings)
        {
            coolingLoggingSettings.SetSettings(CoolingLoggingKey, settings);
            GlobalLocator.NLogConfigurator.ChangeSettings();
        }

        /// <summary>
        /// Captures both flags first so they can be written back. Logging is switched off and NLog
        /// reconfigured before RemoveLogs runs, then the captured values are restored and NLog
        /// reconfigured again. When both flags were already off, only the deletion runs.
        /// </summary>
        internal void DebugLoggingRemove()
        {
            bool isDebugLoggingOn = DebugLogging.EnableDebugLogging;
            bool isCoolingLoggingOn = CoolingLogging.Enabled;

            if (isDebugLoggingOn || isCoolingLoggingOn)
            {
                DebugLogging.EnableDebugLogging = false;
                CoolingLogging.Enabled = false;
                GlobalLocator.NLogConfigurator.ChangeSettings();
            }

            // Runs whatever the flags were, deleting the logs under the configurator's
            // DefaultPath.
            LoggerHelper.RemoveLogs(GlobalLocator.NLogConfigurator.DefaultPath);

            if (isDebugLoggingOn || isCoolingLoggingOn)
            {
                DebugLogging.EnableDebugLogging = isDebugLoggingOn;
                CoolingLogging.Enabled = isCoolingLoggingOn;
                GlobalLocator.NLogConfigurator.ChangeSettings();
            }
        }
    }
}
