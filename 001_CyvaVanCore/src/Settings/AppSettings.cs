/*
 * Keeps the client's settings. Profile-scoped values come from the WriteableSettings base, and
 * each client-only value is a property or helper over ReadGeneral and WriteGeneral under its own
 * key. List entries such as configure settings, view names and configuration sets are read whole,
 * changed in memory and written back whole. Setting CurrentProfile switches and reloads before
 * announcing on ProfileChange. OnCurrentSettingsChanged forwards to the service API.
 */
namespace CyvaVan.Core.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Subjects;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.CachedSettings;
    using CyvaVan.Common.Shared.Utils;
    using CyvaVan.Core.Data;
    using CyvaVan.Core.Services;
    using CyvaVan.Core.ViewModels;
    using CyvaVan.Core.ViewModels.Sensors;

    /// <summary>
    /// The client's settings on 008's store: the cached profile settings of WriteableSettings plus
    /// the client-only values, which live in the general store.
    /// </summary>
    public class AppSettings : WriteableSettings, IAppSettings
    {
        /// <summary>
        /// Each constant is the store key of one entry, shared by its getter and setter.
        /// GraphingSensors and SensorViewNames both hold SensorSettingsForLogging lists, under
        /// different keys.
        /// </summary>
        private const string IsNeverCheckUpdatesKey = "IsNeverCheckUpdates";
        private const string CaseImageKey = "CaseImage";
        private const string LogFilePathKey = "LogFilePath";
        private const string LoggingIntervalKey = "LoggingInterval";
        private const string LogToFileEnabledKey = "LogToFileEnabled";
        private const string ClinkSettingsKey = "ClinkSettings";
        private const string BarbudaAntiguaWarningSettingsKey = "BarbudaAntiguaWarningSettings";
        private const string GraphingSensorsKey = "GraphingSensors";
        private const string SensorSettingsForConfigureKey = "SensorSettingsForConfigure";
        private const string SensorViewNamesKey = "SensorViewNames";
        private const string ConfigurationSetsKey = "ConfigurationSets";

        /// <summary>
        /// An Rx Subject pushes only to current subscribers, so a late subscriber does not get the
        /// profile already set.
        /// </summary>
        private readonly Subject<string> profileChange = new Subject<string>();
        private readonly IServiceApi serviceApi;

        /// <summary>
        /// The service reads the same store, so every change of the active settings is announced to
        /// it through the service link.
        /// </summary>
        public AppSettings(IKeyValueStoreFactory keyValueStoreFactory, IServiceApi serviceApi)
            : base(keyValueStoreFactory)
        {
            this.serviceApi = serviceApi;
        }

        public bool IsNeverCheckUpdates
        {
            get { return this.ReadGeneral<bool>(IsNeverCheckUpdatesKey); }
            set { this.WriteGeneral(value, IsNeverCheckUpdatesKey); }
        }

        /// <summary>
        /// Setting a profile stores it, reloads the profile's settings and then tells ProfileChange.
        /// </summary>
        public new string CurrentProfile
        {
            get
            {
                // The new keyword hides the base property, so code holding this object as
                // WriteableSettings uses the base CurrentProfile and never raises ProfileChange.
                return this.currentProfile;
            }

            set
            {
                // ProfileChange subscribers are notified only after ChangeCurrentProfile and
                // UpdateProfileSettings have both returned.
                this.ChangeCurrentProfile(value);
                this.UpdateProfileSettings();
                this.profileChange.OnNext(value);
            }
        }

        public IObservable<string> ProfileChange => this.profileChange;

        public CaseImageSettings CaseImage
        {
            get { return this.ReadGeneral<CaseImageSettings>(CaseImageKey); }
            set { this.WriteGeneral(value, CaseImageKey); }
        }

        public string LogFilePath
        {
            get { return this.ReadGeneral<string>(LogFilePathKey); }
            set { this.WriteGeneral(value, LogFilePathKey); }
        }

        public int LoggingInterval
        {
            get { return this.ReadGeneral<int>(LoggingIntervalKey); }
            set { this.WriteGeneral(value, LoggingIntervalKey); }
        }

        public bool LogToFileEnabled
        {
            get { return this.ReadGeneral<bool>(LogToFileEnabledKey); }
            set { this.WriteGeneral(value, LogToFileEnabledKey); }
        }

        public ClinkSettings ClinkSettings
        {
            get { return this.ReadGeneral(ClinkSettingsKey, () => new ClinkSettings()); }
            set { this.WriteGeneral(value, ClinkSettingsKey); }
        }

        public BarbudaAntiguaWarningSettings BarbudaAntiguaWarningSettings
        {
            get { return this.ReadGeneral(BarbudaAntiguaWarningSettingsKey, () => new BarbudaAntiguaWarningSettings()); }
            set { this.WriteGeneral(value, BarbudaAntiguaWarningSettingsKey); }
        }

        public List<SensorSettingsForLogging> GraphingSensors
        {
            // ListHelper.Create is the factory handed to ReadGeneral. A list changed in place
            // reaches the store only when assigned back through this setter.
            get { return this.ReadGeneral(GraphingSensorsKey, ListHelper<SensorSettingsForLogging>.Create); }
            set { this.WriteGeneral(value, GraphingSensorsKey); }
        }

        /// <summary>
        /// A sensor with nothing stored gets the default (list location, no order).
        /// </summary>
        public SensorSettingsForConfigure GetSensorSettingsForConfigure(UniqueIdentifier uid, bool reorder)
        {
            var stored = this.ReadGeneral(SensorSettingsForConfigureKey, ListHelper<SensorSettingsForConfigure>.Create)
                .FirstOrDefault(s => s.UniqueId == uid);
            if (stored == null)
            {
                return SensorSettingsForConfigure.CreateDefault(uid);
            }

            // An entry with no position, or any entry when reorder is true, gets a fresh
            // ConfigurationTabSensorPosition. Nothing here writes that change to the store.
            if (stored.Position == null || reorder)
            {
                stored.Position = new ConfigurationTabSensorPosition();
            }

            return stored;
        }

        public void SaveSensorSettingsForConfigure(SensorSettingsForConfigure sensor, bool reorder)
        {
            if (reorder)
            {
                sensor.Position = new ConfigurationTabSensorPosition();
            }

            var list = this.ReadGeneral(SensorSettingsForConfigureKey, ListHelper<SensorSettingsForConfigure>.Create);
            // The predicate picks the existing entry by UniqueId, and the whole list is then
            // written back.
            ListHelper<SensorSettingsForConfigure>.AddOrUpdate(list, sensor, s => s.UniqueId == sensor.UniqueId);
            this.WriteGeneral(list, SensorSettingsForConfigureKey);
        }

        /// <summary>
        /// Null when the user never renamed the sensor.
        /// </summary>
        public string GetSensorViewName(UniqueIdentifier uid)
        {
            // View names are stored as the Title of SensorSettingsForLogging items. The ?. yields
            // null for a missing entry as well as for a null Title.
            return this.ReadGeneral(SensorViewNamesKey, ListHelper<SensorSettingsForLogging>.Create)
                .FirstOrDefault(s => s.UniqueId == uid)?.Title;
        }

        public void SaveSensorViewName(UniqueIdentifier uid, string viewName)
        {
            var list = this.ReadGeneral(SensorViewNamesKey, ListHelper<SensorSettingsForLogging>.Create);
            ListHelper<SensorSettingsForLogging>.AddOrUpdate(list, new SensorSettingsForLogging { UniqueId = uid, Title = viewName }, s => s.UniqueId == uid);
            this.WriteGeneral(list, SensorViewNamesKey);
        }

        /// <summary>
        /// One set per owner sensor; a new set replaces the owner's previous one.
        /// </summary>
        public void SaveConfigurationSet(ConfigurationSetSettings configSet)
        {
            // The local-time tick stamp is what GetUsedConfigurationSet sorts by, so the latest
            // save of a matching set wins.
            configSet.TimeStamp = DateTime.Now.Ticks;
            var list = this.ReadGeneral(ConfigurationSetsKey, ListHelper<ConfigurationSetSettings>.Create);
            // This is the static object.Equals: two null owners match, and otherwise the owner's
            // own Equals decides.
            ListHelper<ConfigurationSetSettings>.AddOrUpdate(list, configSet, s => Equals(s.OwnerSensor, configSet.OwnerSensor));
            this.WriteGeneral(list, ConfigurationSetsKey);
        }

        /// <summary>
        /// Never null: a sensor that owns no set gets an empty one.
        /// </summary>
        public ConfigurationSetSettings GetOwnedConfigurationSet(SensorInstance instance)
        {
            // The fallback set is not stored; it enters the list only when passed to
            // SaveConfigurationSet.
            return this.ReadGeneral(ConfigurationSetsKey, ListHelper<ConfigurationSetSettings>.Create)
                       .FirstOrDefault(s => Equals(s.OwnerSensor, instance))
                   ?? new ConfigurationSetSettings { OwnerSensor = instance };
        }

        /// <summary>
        /// The newest set that copies onto this sensor under the profile; null when none does.
        /// </summary>
        public ConfigurationSetSettings GetUsedConfigurationSet(SensorInstance instance, string profile)
        {
            // Example: if sets saved at ticks 100 and 250 both match sensor and profile, the one
            // at 250 is returned.
            return this.ReadGeneral(ConfigurationSetsKey, ListHelper<ConfigurationSetSettings>.Create)
                .Where(s => s.HasSensor(instance) && s.HasProfile(profile))
                .OrderByDescending(s => s.TimeStamp)
                .FirstOrDefault();
        }

        protected override void OnCurrentSettingsChanged()
        {
            // With a null serviceApi the change is simply not forwarded.
            this.serviceApi?.SettingsChanged();
        }
    }
}
