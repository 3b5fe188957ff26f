/*
 * Presents a liquid cooler's LED color as a sensor tile, keeping the stored lighting settings
 * separate from the values being edited in the dialog. The read-only properties read straight
 * through CurrentLedSettings, which fetches the LiquidCoolerSettings for this InstanceKey from
 * AppSettings on every access. Edits live in the Dialog* fields. InternalResetDialogData fills
 * them from storage, and InternalSaveDialogData writes them back as a new settings object. Copying
 * to other sensors first loads this sensor's stored values into each target's dialog fields.
 * OnCopiedToSensors then saves each target's dialog state into every other profile and saves each
 * target.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.Services;
using CyvaVan.Core.Settings;
using CyvaVan.Core.ViewModels.Interfaces;
using CyvaVan.Core.ViewModels.Sensors.Fans;
using System.Collections.Generic;
using System.Linq;

namespace CyvaVan.Core.ViewModels.Sensors
{
    public class AsetekLedColorSensorViewModel : LedColorSensorViewModelBase, IAnimatable
    {
        #region Private fields etc.

        /// <summary>
        /// Returned by the MinTemperatureCelsius override, replacing the base class minimum for
        /// this sensor.
        /// </summary>
        protected const byte AsetekMinTemperatureCelsiusDefault = 21;
        private bool dialogEnableLighting;
        private bool dialogTemperatureWarning;
        private byte dialogTemperatureLimit;
        private RgbColor dialogMainLed;
        private RgbColor dialogAfterLimitValue;
        private bool isAnimationEnabled;

        public AsetekLedColorSensorViewModel(DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices) : base(parent, sensorName, appCommonServices, sensorOrderNumber: -1)
        {
            // Value is set from the stored MainLed before the sensor registers itself, so the tile
            // starts with the saved color.
            UpdateValue();

            RegisterInPool();
            InitInternalSettings();
        }

        #endregion

        #region Properties

        public bool IsLightEnable
        {
            get { return CurrentLedSettings.IsLightEnable; }
        }

        public bool IsHighTempEnable
        {
            get { return CurrentLedSettings.IsHighTempEnable; }
        }

        /// <summary>
        /// The stored HighTemp goes through ConvertToDialogTemperature for display;
        /// CreateSettingsFromCurrentState applies ConvertFromDialogTemperature on save.
        /// </summary>
        public byte HighTemp
        {
            get { return ConvertToDialogTemperature(CurrentLedSettings.HighTemp); }
        }

        public RgbColor HighTempWarning
        {
            get { return CurrentLedSettings.HighTempWarning; }
        }

        public override RgbColor MainLed
        {
            get { return CurrentLedSettings.MainLed; }
        }

        /// <summary>
        /// Every get does a fresh lookup by InstanceKey and every set saves at once, so the getters
        /// above reflect storage, never unsaved dialog edits.
        /// </summary>
        public LiquidCoolerSettings CurrentLedSettings
        {
            get { return AppServices.AppSettings.GetLiquidCooler(InstanceKey); }
            set { AppServices.AppSettings.SaveLiquidCooler(value); }
        }

        public override CopyConfigurationMode CopyConfigurationMode
        {
            get { return CopyConfigurationMode.AllProfiles; }
        }

        public bool IsAnimationEnabled
        {
            get { return isAnimationEnabled; }
            set { Set(ref isAnimationEnabled, value, propertyName: "IsAnimationEnabled"); }
        }

        public RgbColor DialogMainLed
        {
            get { return dialogMainLed; }
            set { Set(ref dialogMainLed, value, propertyName: "DialogMainLed"); }
        }

        public byte DialogTemperatureLimit
        {
            get { return dialogTemperatureLimit; }
            set { Set(ref dialogTemperatureLimit, value, propertyName: "DialogTemperatureLimit"); }
        }

        public bool DialogTemperatureWarning
        {
            get { return dialogTemperatureWarning; }
            set { Set(ref dialogTemperatureWarning, value, propertyName: "DialogTemperatureWarning"); }
        }

        public bool DialogEnableLighting
        {
            get { return dialogEnableLighting; }
            set { Set(ref dialogEnableLighting, value, propertyName: "DialogEnableLighting"); }
        }

        public RgbColor DialogAfterLimitValue
        {
            get { return dialogAfterLimitValue; }
            set { Set(ref dialogAfterLimitValue, value, propertyName: "DialogAfterLimitValue"); }
        }

        public override GroupSupportType GroupSupportType
        {
            get { return GroupSupportType.ReadOnly; }
        }

        protected override byte MinTemperatureCelsius
        {
            get { return AsetekMinTemperatureCelsiusDefault; }
        }

        #endregion

        /// <summary>
        /// Copies the stored MainLed into the tile's Value; dialog edits are not reflected here.
        /// </summary>
        public void UpdateValue()
        {
            Value = MainLed;
        }

        #region Copy to sensors stuff

        public override bool CanCopyToSensor(ISensorViewModel device)
        {
            return device is AsetekLedColorSensorViewModel;
        }

        /// <summary>
        /// ParentDevice must be an AsetekCoolerViewModel; its TemperatureSensor is used as the
        /// default group.
        /// </summary>
        public override ISensorViewModel GetDefaultGroup()
        {
            return (ParentDevice as AsetekCoolerViewModel).TemperatureSensor;
        }

        #endregion

        #region InternalResetDialogData overrides

        /// <summary>
        /// The base reset runs first. Then every dialog field is reloaded from storage, and the
        /// animation flag is re-read from the global settings.
        /// </summary>
        protected override void InternalResetDialogData()
        {
            base.InternalResetDialogData();

            DialogMainLed = MainLed;
            DialogAfterLimitValue = HighTempWarning;
            DialogTemperatureLimit = HighTemp;
            DialogTemperatureWarning = IsHighTempEnable;
            DialogEnableLighting = IsLightEnable;

            InitInternalSettings();
        }

        #endregion

        #region InternalSaveDialogData overrides

        /// <summary>
        /// Builds the settings from the dialog fields and stores them through the
        /// CurrentLedSettings setter before the base save runs.
        /// </summary>
        protected override void InternalSaveDialogData()
        {

            CurrentLedSettings = CreateSettingsFromCurrentState();
            base.InternalSaveDialogData();

        }

        #endregion

        /// <summary>
        /// Resets the target's dialog from its own storage first. Then each field is overwritten
        /// with this sensor's stored values, not its dialog values, including the group.
        /// </summary>
        protected override void OnCopyToSensor(ISensorViewModel sensor)
        {
            var ahsSensor = sensor as AsetekLedColorSensorViewModel;

            ahsSensor.ResetDialogData();
            
            ahsSensor.DialogAfterLimitValue = HighTempWarning;
            ahsSensor.DialogEnableLighting = IsLightEnable;
            ahsSensor.DialogGroup = Group;
            ahsSensor.DialogMainLed = MainLed;
            ahsSensor.DialogTemperatureLimit = HighTemp;
            ahsSensor.DialogTemperatureWarning = IsHighTempEnable;
        }

        /// <summary>
        /// Keeps only targets of this type. For each profile other than the current one, it saves
        /// one settings object per target, built from that target's dialog fields. A group entry is
        /// added only for ReadWrite targets when DialogGroup is set; this class reports ReadOnly,
        /// so the group list saved per profile stays empty unless a subclass overrides that. The
        /// current profile is skipped in the loop, and afterwards each target calls
        /// SaveWithNotification.
        /// </summary>
        protected override void OnCopiedToSensors(List<ISensorViewModel> sensors, List<ProfileViewModel> profiles)
        {
            List<AsetekLedColorSensorViewModel> ahsSensors =
            ((from sensor in sensors where CanCopyToSensor(sensor) select sensor)).OfType
            <AsetekLedColorSensorViewModel>().ToList();

            foreach (var profile in profiles.Where(profile => profile.Id != AppServices.AppSettings.CurrentProfile))
            {
                var settings = new List<LiquidCoolerSettings>();
                var ledGroups = new List<GroupSetting>();

                foreach (var device in ahsSensors)
                {
                    settings.Add(device.CreateSettingsFromCurrentState());

                    if (device.GroupSupportType == GroupSupportType.ReadWrite &&
                        DialogGroup != null)
                    {
                        ledGroups.Add(new GroupSetting
                        {
                            Instance = device.InstanceKey,
                            Temp = DialogGroup.InstanceKey
                        });
                    }
                }

                AppServices.AppSettings.SaveLiquidCoolerProfile(settings, profile.Id);
                AppServices.AppSettings.SaveGroupProfileSettings(ledGroups, profile.Id);
            }

            foreach (var device in ahsSensors)
            {
                device.SaveWithNotification();
            }
        }

        /// <summary>
        /// Built only from the dialog fields; the temperature limit is converted back from the
        /// dialog unit before it is stored as HighTemp.
        /// </summary>
        private LiquidCoolerSettings CreateSettingsFromCurrentState()
        {
            return new LiquidCoolerSettings(InstanceKey)
            {
                MainLed = DialogMainLed,
                HighTempWarning = DialogAfterLimitValue,
                HighTemp = ConvertFromDialogTemperature(DialogTemperatureLimit),
                IsHighTempEnable = DialogTemperatureWarning,
                IsLightEnable = DialogEnableLighting
            };
        }

        /// <summary>
        /// Mirrors the global EnableMimicAnimation flag; called from the constructor and again on
        /// every dialog reset.
        /// </summary>
        private void InitInternalSettings()
        {
            IsAnimationEnabled = AppServices.AppSettings.ClinkSettings.EnableMimicAnimation;
        }
    }
}
