/*
 * Base view model for a fan or pump whose mode, percentage and rpm are edited in a dialog and
 * stored per profile. The dialog works on three buffered fields. InternalResetDialogData loads
 * them from the saved settings, and InternalSaveDialogData turns them back into a
 * ConfigurableFanSetting and saves it. CurrentFanSettings looks up saved settings by instance key
 * and falls back to unsaved defaults. Copying writes this sensor's values into the target sensors'
 * dialogs, then stores the targets' dialog state into each other chosen profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.Services;
using CyvaVan.Core.Settings;
using CyvaVan.Core.Utils;
using GalaSoft.MvvmLight.Messaging;
using ProfileType = CyvaVan.Common.Shared.Settings.ProfileType;

namespace CyvaVan.Core.ViewModels.Sensors.Fans
{
    public class ConfigurableFanSensorViewModel : FanSpeedSensorViewModel
    {
        /// <summary>
        /// Dialog buffers, which change stored settings only when InternalSaveDialogData runs.
        /// </summary>
        private ConfigurableFanMode dialogFanMode;
        private int dialogRpm;
        private int dialogPercentage;
        private readonly IAppCommonServices services;

        public ConfigurableFanSensorViewModel(DeviceViewModelBase parent, string sensorName,
            IAppCommonServices appCommonServices, int orderNumber = -1)
            : base(parent, sensorName, appCommonServices, false, orderNumber)
        {
            // Runs the virtual mode list before services is set, so an override of FillFanModes
            // must not use services, or Profile, which reads it.
            FillFanModes();
            services = appCommonServices;
        }
        
        public virtual bool IsNotBuiltInProfile 
        {
            get
            {
                // True only for profiles of type Custom.
                return Profile.Type == ProfileType.Custom;
            }
        }
        /// <summary>
        /// Looked up on every read from the current profile id, so it follows profile switches.
        /// </summary>
        public ProfileSettings Profile { get { return AppServices.AppSettings.GetProfileSetting(services.AppSettings.CurrentProfile); } }
        public List<ComboboxItemBase<ConfigurableFanMode>> FanModes { get; set; }
        public ConfigurableFanMode FanMode { get { return CurrentFanSettings.FanMode; } }
        public int Percentage { get { return CurrentFanSettings.Percentage; } }
        public int Speed { get { return CurrentFanSettings.Speed; } }

        /// <summary>
        /// Default limits that subclasses override. CorrectOutOfRangeValues uses them when copied
        /// values are clamped.
        /// </summary>
        public virtual int MaxPercentage { get { return 100; } }
        public virtual int MinPercentage { get { return 40; } }
        public virtual int MaxSpeed { get { return 4000; } }
        public virtual int MinSpeed { get { return 500; } }

        public ConfigurableFanMode DialogFanMode
        {
            get { return dialogFanMode; }
            set
            {
                Set(ref dialogFanMode, value);
            }
        }
        public int DialogPercentage
        {
            get { return dialogPercentage; }
            set
            {
                Set(ref dialogPercentage, value);
            }
        }
        public int DialogRpm
        {
            get { return dialogRpm; }
            set
            {
                Set(ref dialogRpm, value);
            }
        }

        public ConfigurableFanSetting CurrentFanSettings
        {
            get
            {
                // A missing entry gives fresh defaults for this key, profile and pump type.
                // Reading does not save them, which is why HasUnsavedProfileSettings treats a
                // missing entry as unsaved.
                ConfigurableFanSetting settings = AppServices.AppSettings.GetFanSettings(InstanceKey);
                if (settings == null)
                {
                    settings = new ConfigurableFanSetting(InstanceKey, Profile, FanPumpType);
                }
                return settings;
            }
            set
            {
                AppServices.AppSettings.SaveFanSettings(value);
            }
        }


        /// <summary>
        /// Subclasses name their hardware type here. It is passed into each new
        /// ConfigurableFanSetting and into the built-in profile mode lookup.
        /// </summary>
        protected virtual FanPumpType FanPumpType { get { return FanPumpType.Unknown; } }

        protected override void InternalResetDialogData()
        {
            base.InternalResetDialogData();

            // Reloads the buffers from saved settings, which discards any unsaved dialog edits.
            DialogFanMode = FanMode;
            DialogPercentage = Percentage;
            // Goes through the property so a change notice is raised for DialogRpm here.
            DialogRpm = Speed;
        }

        protected override void InternalSaveDialogData()
        {
            base.InternalSaveDialogData();
            // Builds settings from the dialog buffers for the current profile and saves them
            // through CurrentFanSettings.
            CurrentFanSettings = CreateSettingsFromCurrentState(Profile);
        }

        public override bool HasUnsavedProfileSettings()
        {
            return base.HasUnsavedProfileSettings() || AppServices.AppSettings.GetFanSettings(InstanceKey) == null;
        }

        public virtual ConfigurableFanMode GetFanModeForBuiltInProfile()
        {
            // Asks the helper for the current profile's mode, with FanModeDefault as the fallback.
            return ConfigurableFanModeHelper.GetFanMode(FanPumpType, Profile, ConfigurableFanMode.FanModeDefault);
        }

        protected virtual ConfigurableFanSetting CreateSettingsFromCurrentState(ProfileSettings profile)
        {
            // Reads the field dialogRpm, which holds the same value as DialogRpm.
            return new ConfigurableFanSetting(InstanceKey, profile, FanPumpType)
                {
                    FanMode = DialogFanMode,
                    Percentage = DialogPercentage,
                    Speed = dialogRpm
                };
        }

        protected virtual void FillFanModes()
        {
            // Fallback list offering only Default and Fixed.
            FanModes = new List<ComboboxItemBase<ConfigurableFanMode>>
                {
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Default"), ConfigurableFanMode.FanModeDefault),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Fixed"), ConfigurableFanMode.FanModeFixed)
                };
        }

        protected override void OnCopyToSensor(ISensorViewModel sensor)
        {
            // The target is cast without a check, so only sensors of this kind may be passed. Its
            // dialog is reset first, then overwritten with this sensor's saved values, not its
            // dialog values.
            var converted = sensor as ConfigurableFanSensorViewModel;
            converted.ResetDialogData();
            converted.DialogFanMode = FanMode;
            converted.DialogGroup = Group;
            converted.DialogPercentage = Percentage;
            converted.DialogRpm = Speed;
        }

        protected override void OnCopiedToSensors(List<ISensorViewModel> sensors, List<ProfileViewModel> profiles)
        {
            var sensorsToCopy = sensors.Where(s => CanCopyToSensor(s))
                                                    .OfType<ConfigurableFanSensorViewModel>()
                                                    .ToList();
            // The current profile is skipped. For each other chosen profile, the targets' dialog
            // state is stored under that profile.
            foreach (ProfileViewModel profile in profiles.Where(p => p.Id != services.AppSettings.CurrentProfile))
            {
                var fanSettings = new List<ConfigurableFanSetting>();
                var groupSettings = new List<GroupSetting>();

                foreach (var sensor in sensorsToCopy)
                {
                    // Each target builds settings from its own dialog buffers, filled by
                    // OnCopyToSensor, combined with the target profile's settings.
                    fanSettings.Add(sensor.CreateSettingsFromCurrentState(profile.GetSettings()));
                    // Group entries are written only for ReadWrite targets and only when this
                    // sensor has a dialog group, and all of them point at that group.
                    if (sensor.GroupSupportType == GroupSupportType.ReadWrite && DialogGroup != null)
                    {
                        groupSettings.Add(new GroupSetting { Instance = sensor.InstanceKey, Temp = DialogGroup.InstanceKey });
                    }
                }

                AppServices.AppSettings.SaveFanProfileSettings(fanSettings, profile.Id);
                AppServices.AppSettings.SaveGroupProfileSettings(groupSettings, profile.Id);
            }

            foreach (var sensor in sensorsToCopy)
            {
                // After all other profiles are written, each target is saved through
                // SaveWithNotification.
                sensor.SaveWithNotification();
            }
        }
    }
}
