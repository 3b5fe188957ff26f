using System;
using System.Collections.Generic;
using CyvaVan.Common.Shared.Settings;
using System.Reactive.Subjects;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Core.Settings;
using CyvaVan.Core.Data;
using CyvaVan.Core.ViewModels;

namespace CyvaVan.Core.Services
{
    /// <summary>
    /// Settings store used by the UI, combining read and write access with debug logging and
    /// storage monitoring settings.
    /// </summary>
    public interface IAppSettings : IWriteableSettings, IReadableSettings, IContainsDebugLoggingSettings, IContainsStorageMonitoringSettings
    {
        /// <summary>
        /// Gets or sets a value indicating whether never check updates.
        /// </summary>
        bool IsNeverCheckUpdates { get; set; }

        /// <summary>
        /// Gets the debug logging settings (one value for every base interface that declares it).
        /// </summary>
        new IDebugLoggingSettings DebugLogging { get; }

        /// <summary>
        /// Gets the storage monitoring settings (one value for every base interface that declares it).
        /// </summary>
        new IStorageMonitoringSettings StorageMonitoring { get; }

        /// <summary>
        /// Gets or sets the current identifier of the profile.
        /// </summary>
        string CurrentProfile { get; set; }

        /// <summary>
        /// Gets or sets the case image.
        /// </summary>
        CaseImageSettings CaseImage { get; set; }

        /// <summary>
        /// The profile changes.
        /// </summary>
        IObservable<string> ProfileChange { get; }

        /// <summary>
        /// Log file path
        /// </summary>
        string LogFilePath { get; set; }

        /// <summary>
        /// Logging Interval
        /// </summary>
        int LoggingInterval { get; set; }

        /// <summary>
        /// Toggles Logging 
        /// </summary>
        bool LogToFileEnabled { get; set; }

        /// <summary>
        /// Holds theme and main window placement; MainWindowViewModel reads it, changes it and
        /// assigns it back to save.
        /// </summary>
        ClinkSettings ClinkSettings { get; set; }
        /// <summary>
        /// Settings object of type BarbudaAntiguaWarningSettings.
        /// </summary>
        BarbudaAntiguaWarningSettings BarbudaAntiguaWarningSettings { get; set; }

        /// <summary>
        /// Sensors that should be graphed
        /// </summary>
        List<SensorSettingsForLogging> GraphingSensors { get; set; }

        /// <summary>
        /// Returns the configure settings of the sensor with this uid; the reorder flag follows the
        /// same rule as the save method.
        /// </summary>
        SensorSettingsForConfigure GetSensorSettingsForConfigure(UniqueIdentifier uid, bool reorder);

        /// <summary>
        /// Saves the sensor settings for configure.
        /// </summary>
        /// <param name="sensor">The sensor.</param>
        /// <param name="reorder">set to true if you need to reorder sensors.
        /// Reordering will reset ChannelPosition to 0</param>
        void SaveSensorSettingsForConfigure(SensorSettingsForConfigure sensor, bool reorder);

        /// <summary>
		/// Gets the name of the sensor view.
		/// </summary>
		/// <param name="uid">The unique identifier.</param>
		string GetSensorViewName(UniqueIdentifier uid);

        /// <summary>
        /// Saves the name of the sensor view.
        /// </summary>
        /// <param name="uid">The unique identifier.</param>
        /// <param name="viewName">Name of the view.</param>
        void SaveSensorViewName(UniqueIdentifier uid, string viewName);

		/// <summary>
		/// Saves the configuration set.
		/// </summary>
		/// <param name="configSet">The configuration set.</param>
		void SaveConfigurationSet(ConfigurationSetSettings configSet);

        /// <summary>
        /// Configuration set that belongs to the given sensor instance.
        /// </summary>
        ConfigurationSetSettings GetOwnedConfigurationSet(SensorInstance instance);

        /// <summary>
        /// Configuration set the sensor uses under the given profile, which need not be its own.
        /// </summary>
        ConfigurationSetSettings GetUsedConfigurationSet(SensorInstance instance, string profile);
    }
}
