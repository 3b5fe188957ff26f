/*
 * Persists device and application settings to a key-value store. Each setting goes either to a
 * store shared by all profiles, reached with a null profile id, or to a store for one profile id.
 * Single-item Save methods update an in-memory collection from the base class by a key such as
 * Sensor or Instance, then write that whole list through WriteGeneral or WriteProfile. The
 * list-taking Save...Profile methods instead read the stored list of a named profile, merge into
 * it and write it back. Every write goes through WriteValueAsync or WriteValueImmediately, and
 * only WriteValueAsync signals the onSettingsChanged subject, which the constructor wires to the
 * abstract OnCurrentSettingsChanged hook.
 */
namespace CyvaVan.Core.Settings {
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.CachedSettings;
    using CyvaVan.Common.Shared.Settings.Led;
    using CyvaVan.Common.Shared.Utils;
    using System;
    using System.Collections.Generic;
    using System.Reactive.Subjects;

    public abstract partial class WriteableSettings : ReadableSettings, IWriteableSettings
    {
        #region Fields

        /// <summary>
        /// Change signal raised after writes that touch the shared store or the current profile;
        /// its payload is always null, so only the event itself matters.
        /// </summary>
        private Subject<object> onSettingsChanged = new Subject<object>();

        #endregion Fields

        #region Constructors

        public WriteableSettings(IKeyValueStoreFactory keyValueStoreFactory) : base(keyValueStoreFactory)
        {
            // The subscription must exist before any Save call, otherwise early writes would
            // signal nobody. Subject.OnNext calls its observers on the caller's thread, so
            // OnCurrentSettingsChanged runs before the writing method returns.
            this.onSettingsChanged.Subscribe(obj => this.OnCurrentSettingsChanged());
        }

        #endregion Constructors

        #region Public Methods

        public void ChangeCurrentProfile(string id)
        {
            // The field is set before anything else so code run from OnCurrentSettingsChanged
            // already sees the new id. The id is stored in the shared store under CurrentProfile,
            // and the direct hook call stands in for the subject signal that WriteValueImmediately
            // does not send.
            this.currentProfile = id;
            this.WriteValueImmediately(id, null, "CurrentProfile");
            this.OnCurrentSettingsChanged();
        }

        public void CopyCurrentProfileSettings(string to)
        {
            // Copies seven in-memory collections of the active profile into the store of profile
            // to, under the same keys the Save methods use. WriteValueImmediately sends no signal,
            // so copying into another profile notifies nothing.
            this.WriteValueImmediately(this.liquidCoolerSettingsCollection.AsList(), to, "LiquidCoolerSettingsCollection");
            this.WriteValueImmediately(this.asetekProLedSettingsCollection.AsList(), to, "AsetekProLedSettingsCollection");
            this.WriteValueImmediately(this.coolitLedSettingsCollection.AsList(), to, "CoolitLedSettingsCollection");
            this.WriteValueImmediately(this.ocpSettingsCollection.AsList(), to, "OCPSettings");
            this.WriteValueImmediately(this.fanSettingCollection.AsList(), to, "FanSettings");
            this.WriteValueImmediately(this.groupSettingCollection.AsList(), to, "GroupSettings");
            this.WriteValueImmediately(this.ledStripGroupSettingsCollection.AsList(), to, "LedStripGroupSettingsCollection");

            // When the target is the active profile, one hook call covers all seven writes instead
            // of seven signals.
            if (to == this.currentProfile)
            {
                this.OnCurrentSettingsChanged();
            }
        }

        public void RemoveProfile(string guid)
        {
            // Only Custom profiles can be removed. An unknown id or a non-custom profile leaves
            // the list unchanged, yet the list is still rewritten and a change signal is still
            // raised.
            this.profiles.RemoveAll(p => p.Id == guid && p.Type == ProfileType.Custom);
            this.WriteGeneral(this.profiles.AsList(), "Profiles");
        }

        public void SaveDebugLoggingSettings(DebugLoggingSettings settings)
        {
            // The cached copy and the stored copy are updated together; WriteGeneral targets the
            // shared store, so the change signal fires on every call.
            this.debugLogging = settings;
            this.WriteGeneral(settings, "DebugLoggingSettings");
        }

        public void SaveStorageMonitoringSettings(StorageMonitoringSettings settings)
        {
            this.storageMonitoring = settings;
            this.WriteGeneral(settings, "StorageMonitoringSettings");
        }

        public void SaveCoolitLedProfileSettings(List<CoolitLedSettings> settings, string profile)
        {
            // Works on the stored list of the named profile, not on the in-memory collection, so a
            // profile that is not active can be edited. ListHelper.Create is handed to ReadValue
            // as the factory for the list.
            List<CoolitLedSettings> current = this.ReadValue(profile, "CoolitLedSettingsCollection", ListHelper<CoolitLedSettings>.Create);

            foreach (CoolitLedSettings setting in settings)
            {
                // Entries are matched by Sensor: an incoming setting replaces the stored one with
                // an equal Sensor, or is added. Example: stored sensors A and B with incoming B'
                // and C leave entries for A, B' and C.
                ListHelper<CoolitLedSettings>.AddOrUpdate(current, setting, s => s.Sensor.Equals(setting.Sensor));
            }

            // The signal fires only when profile is the active one; the in-memory collections are
            // not touched by these profile-wide saves.
            this.WriteValueAsync(current, profile, "CoolitLedSettingsCollection");
        }

        public void SaveFanProfileSettings(List<ConfigurableFanSetting> settings, string profile)
        {
            List<ConfigurableFanSetting> current = this.ReadValue(profile, "FanSettings", ListHelper<ConfigurableFanSetting>.Create);

            foreach (ConfigurableFanSetting setting in settings)
            {
                ListHelper<ConfigurableFanSetting>.AddOrUpdate(current, setting, s => s.Sensor.Equals(setting.Sensor));
            }

            this.WriteValueAsync(current, profile, "FanSettings");
        }

        public void SaveGroupProfileSettings(List<GroupSetting> settings, string profile)
        {
            List<GroupSetting> current = this.ReadValue(profile, "GroupSettings", ListHelper<GroupSetting>.Create);

            foreach (GroupSetting setting in settings)
            {
                // Group settings are keyed by Instance rather than Sensor.
                ListHelper<GroupSetting>.AddOrUpdate(current, setting, s => s.Instance.Equals(setting.Instance));
            }

            this.WriteValueAsync(current, profile, "GroupSettings");
        }

        public void SaveLedStripGroupProfile(List<LedStripGroupSettings> settings, string profile)
        {
            List<LedStripGroupSettings> current = this.ReadValue(profile, "LedStripGroupSettingsCollection", ListHelper<LedStripGroupSettings>.Create);

            foreach (LedStripGroupSettings setting in settings)
            {
                ListHelper<LedStripGroupSettings>.AddOrUpdate(current, setting, s => s.Sensor.Equals(setting.Sensor));
            }

            this.WriteValueAsync(current, profile, "LedStripGroupSettingsCollection");
        }

        public void SaveLiquidCoolerProfile(List<LiquidCoolerSettings> settings, string profile)
        {
            List<LiquidCoolerSettings> current = this.ReadValue(profile, "LiquidCoolerSettingsCollection", ListHelper<LiquidCoolerSettings>.Create);

            foreach (LiquidCoolerSettings setting in settings)
            {
                ListHelper<LiquidCoolerSettings>.AddOrUpdate(current, setting, s => s.Sensor.Equals(setting.Sensor));
            }

            this.WriteValueAsync(current, profile, "LiquidCoolerSettingsCollection");
        }

        public void SaveCoolitLedSettings(CoolitLedSettings settings)
        {
            // Single-item save for the active profile: the in-memory collection is updated first,
            // then its whole list is written, so store and memory hold the same entries.
            this.coolitLedSettingsCollection.AddOrUpdate(settings, s => s.Sensor.Equals(settings.Sensor));
            this.WriteProfile(this.coolitLedSettingsCollection.AsList(), "CoolitLedSettingsCollection");
        }

        public void SaveDramLedRgbSyncSetSettings(DramLedRgbSyncSetSettings settings)
        {
            // The DRAM LED collections are updated through a list: taken out with AsList, merged,
            // then given back with Init before being written.
            List<DramLedRgbSyncSetSettings> list = this.dramLedRgbSettingCollection.AsList();
            this.SaveBaseDramLedSettings(list, settings);
            this.dramLedRgbSettingCollection.Init(list);
            this.WriteProfile(list, "DramLedRgbSyncSetSettings");
        }

        public void SaveAsetekProLedColorSettings(AsetekProLedColorSensorSettings settings)
        {
            this.asetekProLedSettingsCollection.AddOrUpdate(settings, s => s.Sensor.Equals(settings.Sensor));
            this.WriteProfile(this.asetekProLedSettingsCollection.AsList(), "AsetekProLedSettingsCollection");
        }

        public void SaveAsetekProLedColorProfileSettings(List<AsetekProLedColorSensorSettings> settings, string profile)
        {
            List<AsetekProLedColorSensorSettings> current = this.ReadValue(profile, "AsetekProLedSettingsCollection", ListHelper<AsetekProLedColorSensorSettings>.Create);

            foreach (AsetekProLedColorSensorSettings setting in settings)
            {
                ListHelper<AsetekProLedColorSensorSettings>.AddOrUpdate(current, setting, s => s.Sensor.Equals(setting.Sensor));
            }

            this.WriteValueAsync(current, profile, "AsetekProLedSettingsCollection");
        }

        public void SaveDramLedProfileSettings(List<DramLedSyncSetSettings> settings, string profile)
        {
            List<DramLedSyncSetSettings> current = this.ReadValue(profile, "DramLedSyncSetSettings", ListHelper<DramLedSyncSetSettings>.Create);

            foreach (DramLedSyncSetSettings setting in settings)
            {
                // DRAM LED settings are matched with the setting type's own Equals instead of a
                // Sensor key, so which stored entry gets replaced depends on that comparison.
                ListHelper<DramLedSyncSetSettings>.AddOrUpdate(current, setting, s => s.Equals(setting));
            }

            this.WriteValueAsync(current, profile, "DramLedSyncSetSettings");
        }

        public void SaveDramLedRgbProfileSettings(List<DramLedRgbSyncSetSettings> settings, string profile)
        {
            List<DramLedRgbSyncSetSettings> current = this.ReadValue(profile, "DramLedRgbSyncSetSettings", ListHelper<DramLedRgbSyncSetSettings>.Create);

            foreach (DramLedRgbSyncSetSettings setting in settings)
            {
                ListHelper<DramLedRgbSyncSetSettings>.AddOrUpdate(current, setting, s => s.Equals(setting));
            }

            this.WriteValueAsync(current, profile, "DramLedRgbSyncSetSettings");
        }

        /// <summary>
        /// Replaces the entry equal to the item (by the setting's own Equals), or adds it.
        /// </summary>
        private void SaveBaseDramLedSettings<T>(List<T> list, T item)
        {
            ListHelper<T>.AddOrUpdate(list, item, s => s.Equals(item));
        }

        public void SaveDramLedSyncSetSettings(DramLedSyncSetSettings settings)
        {
            List<DramLedSyncSetSettings> list = this.dramLedSettingCollection.AsList();
            this.SaveBaseDramLedSettings(list, settings);
            this.dramLedSettingCollection.Init(list);
            this.WriteProfile(list, "DramLedSyncSetSettings");
        }

        public void SaveFanSettings(ConfigurableFanSetting settings)
        {
            this.fanSettingCollection.AddOrUpdate(settings, s => s.Sensor.Equals(settings.Sensor));
            this.WriteProfile(this.fanSettingCollection.AsList(), "FanSettings");
        }

        public void SaveFanSettingsBatch(IEnumerable<ConfigurableFanSetting> settings)
        {
            foreach (ConfigurableFanSetting setting in settings)
            {
                // Each setting's Sensor is copied into a local before the lambda captures it. The
                // whole batch ends in one write and one signal: three settings cost one store
                // write here, versus three writes and three signals through SaveFanSettings.
                SensorInstance sens = setting.Sensor;
                this.fanSettingCollection.AddOrUpdate(setting, s => s.Sensor.Equals(sens));
            }

            this.WriteProfile(this.fanSettingCollection.AsList(), "FanSettings");
        }

        public void SaveGroupSetting(GroupSetting setting)
        {
            // A null setting is ignored, with no write and no signal.
            if (setting != null)
            {
                this.groupSettingCollection.AddOrUpdate(setting, s => s.Instance.Equals(setting.Instance));
                this.WriteProfile(this.groupSettingCollection.AsList(), "GroupSettings");
            }
        }

        public void SaveLedStripGeneralSettings(LedStripGeneralSettings settings)
        {
            this.ledStripGeneralSettingsCollection.AddOrUpdate(settings, s => s.Sensor.Equals(settings.Sensor));
            // LED strip general settings go to the shared store, so they apply whatever profile is
            // active.
            this.WriteGeneral(this.ledStripGeneralSettingsCollection.AsList(), "LedStripGeneralSettingsCollection");
        }

        public void SaveLedStripGroupSettings(LedStripGroupSettings settings)
        {
            this.ledStripGroupSettingsCollection.AddOrUpdate(settings, s => s.Sensor.Equals(settings.Sensor));
            this.WriteProfile(this.ledStripGroupSettingsCollection.AsList(), "LedStripGroupSettingsCollection");
        }

        public void SaveLiquidCooler(LiquidCoolerSettings settings)
        {
            this.liquidCoolerSettingsCollection.AddOrUpdate(settings, s => s.Sensor.Equals(settings.Sensor));
            this.WriteProfile(this.liquidCoolerSettingsCollection.AsList(), "LiquidCoolerSettingsCollection");
        }

        public void SaveNotificationSettings(SensorNotificationData settings)
        {
            this.notificationSettingsCollection.AddOrUpdate(settings, (s) => s.Sensor.Equals(settings.Sensor));
            // Notification settings are stored per profile, under NotificationSettings.
            this.WriteProfile(this.notificationSettingsCollection.AsList(), "NotificationSettings");
        }

        public void SaveOCPSettings(PSUOCPSettings settings)
        {
            this.ocpSettingsCollection.AddOrUpdate(settings, s => s.Instance.Equals(settings.Instance));
            this.WriteProfile(this.ocpSettingsCollection.AsList(), "OCPSettings");
        }

        public void SaveProfileSettings(ProfileSettings profile)
        {
            // Profiles are matched by Id, so saving an existing Id replaces its entry; the profile
            // list lives in the shared store.
            this.profiles.AddOrUpdate(profile, p => p.Id == profile.Id);
            this.WriteGeneral(this.profiles.AsList(), "Profiles");
        }

        public void SaveTempSettings(CoolitTempSettings settings)
        {
            this.coolitTempSettingCollection.AddOrUpdate(settings, s => s.Sensor.Equals(settings.Sensor));
            // Temperature, fan detection type and DRAM RGB Pro extra settings all use the shared
            // store, not the active profile.
            this.WriteGeneral(this.coolitTempSettingCollection.AsList(), "TempSettings");
        }

        public void SaveProDeviceFanDetectionTypeSettings(ProDeviceFanDetectionTypeSettings settings)
        {
            this.proDeviceFanDetectionTypeSettingsCollection.AddOrUpdate(settings, s => s.Sensor.Equals(settings.Sensor));
            this.WriteGeneral(this.proDeviceFanDetectionTypeSettingsCollection.AsList(), "ProDeviceFanDetectionTypeSettings");
        }

        public void SaveDramRgbProLedStripExtraSettings(DramRgbProLedStripExtraSettings settings)
        {
            this.dramRgbProLedStripExtraSettingsCollection.AddOrUpdate(settings, s => s.Sensor.Equals(settings.Sensor));
            this.WriteGeneral(this.dramRgbProLedStripExtraSettingsCollection.AsList(), "DramRgbProLedStripExtraSettings");
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Reached through the subject after signalling writes, and called directly by
        /// ChangeCurrentProfile and CopyCurrentProfileSettings; derived classes decide how to
        /// react.
        /// </summary>
        protected abstract void OnCurrentSettingsChanged();

        /// <summary>
        /// A null guid selects the shared store, so every WriteGeneral call also raises the change
        /// signal.
        /// </summary>
        protected void WriteGeneral<T>(T value, string key) => this.WriteValueAsync(value, null, key);

        /// <summary>
        /// Writes to the store of the profile given by CurrentProfile; whether the signal fires
        /// depends on that value matching the currentProfile field checked in WriteValueAsync.
        /// </summary>
        protected void WriteProfile<T>(T value, string key) => this.WriteValueAsync(value, this.CurrentProfile, key);

        #endregion Protected Methods

        #region Private Methods

        private void WriteValueAsync<T>(T value, string guid, string key)
        {
            // The signal is raised after Set returns, for writes to the null-guid store used by
            // WriteGeneral or to the active profile; writes to any other profile stay silent.
            this.storeFactory.GetProfileStore(guid).Set(key, value);

            if (guid == null || guid == this.currentProfile)
            {
                this.onSettingsChanged.OnNext(null);
            }
        }

        private void WriteValueImmediately<T>(T value, string guid, string key)
        {
            // Same store write with no signal; callers that need one, such as
            // ChangeCurrentProfile, invoke the hook themselves.
            this.storeFactory.GetProfileStore(guid).Set(key, value);
        }

        #endregion Private Methods
    }
}
