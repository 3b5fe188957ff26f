/*
 * Shared view-model logic for a DRAM LED sensor that keeps two copies of its lighting settings.
 * One is the stored settings object, loaded from app settings through the subclass's
 * GetCurrentSettings. The other is a set of Dialog* properties that an editing dialog binds to.
 * InternalResetDialogData copies stored values into the dialog properties. InternalSaveDialogData
 * builds a new settings object from them through the subclass, persists it, sends it to the device
 * through the data service, and then refreshes the sibling sensors on the same parent. Subclasses
 * supply the LED type and the mode-specific settings type.
 */
namespace CyvaVan.Core.ViewModels.Sensors
{
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using CyvaVan.Core.Settings;
    using CyvaVan.Core.Utils;
    using CyvaVan.Core.ViewModels;
    using System.Collections.Generic;
    using System.Linq;
    using System;
    using CyvaVan.Core.Services;
    using System.Windows.Input;
    using CyvaVan.Core.ViewModels.Interfaces;
    using CyvaVan.Common.DevicesDefinitions.Dram;
    using CyvaVan.Common.Shared.Settings.Led;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.DevicesDefinitions.Common;

    public abstract class DramBaseLedColorSensorViewModel : LedColorSensorViewModelBase, IAnimatable
    {
        #region Fields

        /// <summary>
        /// Cached stored settings for this sensor. It is null until the BaseLedSettings getter,
        /// ReadSettings or a dialog reset loads it, and it is replaced as a whole on save.
        /// </summary>
        private DramBaseLedSyncSetSettings baseLedSettings;
        /// <summary>
        /// Fixed at 255,255,255, since nothing here reassigns it. MainLed returns this value unless
        /// a subclass overrides MainLed.
        /// </summary>
        private RgbColor mainLed = new RgbColor(255, 255, 255);

        private int dialogSpeed;
        private DramLedSyncDelay dialogLedSyncDelay;
        private DramLedSpeedDirection dialogSpeedDirection;
        private bool isSync;
        /// <summary>
        /// Dialog copy of the sync sensor keys. It starts as an empty list, so the select and
        /// unselect commands have a list to edit before the first reset.
        /// </summary>
        private List<SensorInstance> dialogSyncSensors = new List<SensorInstance>();
        private string moduleName;
        private bool isAnimationEnabled;
        private bool dialogUpdateTrigger;
        private DateTime dialogTimestamp;

        #endregion

        #region Constructors

        protected DramBaseLedColorSensorViewModel(DeviceViewModelBase parentDevice, string sensorName, IAppCommonServices appServices, int orderNumber)
            :base(parentDevice, sensorName, appServices, orderNumber)
        {
            // The label is the localized DramModule string plus a one-based index, so orderNumber
            // 0 gives "... #1".
            this.moduleName = string.Format("{0} #{1}", this.AppServices.StringProvider.GetString("DramModule"), orderNumber + 1);

            // Combobox entries for the sync delay, in the order Short, Medium, Long, None, each
            // with a localized label.
            this.LedSyncDelays = new List<ComboboxItemBase<DramLedSyncDelay>>
            {
                new ComboboxItemBase<DramLedSyncDelay>(this.AppServices.StringProvider.GetString("DramLedSyncDelay.Short"), DramLedSyncDelay.Short),
                new ComboboxItemBase<DramLedSyncDelay>(this.AppServices.StringProvider.GetString("DramLedSyncDelay.Medium"), DramLedSyncDelay.Medium),
                new ComboboxItemBase<DramLedSyncDelay>(this.AppServices.StringProvider.GetString("DramLedSyncDelay.Long"), DramLedSyncDelay.Long),
                new ComboboxItemBase<DramLedSyncDelay>(this.AppServices.StringProvider.GetString("DramLedSyncDelay.None"), DramLedSyncDelay.None)
            };

            this.LedSpeedDirectionModes = new List<ComboboxItemBase<DramLedSpeedDirection>>
            {
                new ComboboxItemBase<DramLedSpeedDirection>(this.AppServices.StringProvider.GetString("DramLedSpeedDirection.LeftToRight"), DramLedSpeedDirection.LeftToRight),
                new ComboboxItemBase<DramLedSpeedDirection>(this.AppServices.StringProvider.GetString("DramLedSpeedDirection.RightToLeft"), DramLedSpeedDirection.RightToLeft),
            };

            // Reads the animation flag from app settings at construction. Each dialog reset reads
            // it again, so a later change to the app setting takes effect at the next reset.
            this.InitInternalSettings();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each read builds a new RelayCommand. Its parameter is the sensor whose key is added to
        /// DialogSyncSensors.
        /// </summary>
        public ICommand SelectSensor
        {
            get
            {
                return new RelayCommand<ISensorViewModel>(this.OnSelectSensor);
            }
        }

        public ICommand UnselectSensor
        {
            get
            {
                return new RelayCommand<ISensorViewModel>(this.OnUnselectSensor);
            }
        }

        public override RgbColor MainLed
        {
            get
            {
                return this.mainLed;
            }
        }

        /// <summary>
        /// Value always mirrors MainLed. The setter ignores assignments, so writes from bindings
        /// have no effect.
        /// </summary>
        public override RgbColor Value
        {
            get { return MainLed; }
            set { }
        }

        /// <summary>
        /// Speed, IsSync, LedSyncDelay, LedSpeedDirection and SyncSensors read the field directly
        /// rather than through BaseLedSettings. The settings must therefore already be loaded, for
        /// example by a dialog reset, before these getters are used.
        /// </summary>
        public int Speed
        {
            get
            {
                return baseLedSettings.Speed;
            }
        }

        public bool IsSync
        {
            get 
            {
                return baseLedSettings.IsSync; 
            }
        }

        public DramLedSyncDelay LedSyncDelay
        {
            get
            {
                return baseLedSettings.LedSyncDelay;
            }
        }

        public DramLedSpeedDirection LedSpeedDirection
        {
            get
            {
                return baseLedSettings.LedSpeedDirection;
            }
        }

        public List<SensorInstance> SyncSensors
        {
            get
            {
                return baseLedSettings.Sensors;
            }
        }

        public int DialogSpeed
        {
            get 
            { 
                return this.dialogSpeed; 
            }

            set
            { 
                this.Set("DialogSpeed", ref this.dialogSpeed, value); 
            }
        }

        public DramLedSyncDelay DialogLedSyncDelay
        {
            get
            {
                return this.dialogLedSyncDelay;
            }

            set
            {
                this.Set("DialogLedSyncDelay", ref this.dialogLedSyncDelay, value);
            }
        }

        public DramLedSpeedDirection DialogLedSpeedDirection
        {
            get
            {
                return this.dialogSpeedDirection;
            }

            set
            {
                this.Set("DialogLedSpeedDirection", ref this.dialogSpeedDirection, value);
            }
        }

        public bool DialogIsSync
        {
            get 
            { 
                return this.isSync; 
            }
            
            set 
            { 
                this.Set("DialogIsSync", ref this.isSync, value); 
            }
        }

        public bool DialogUpdateTrigger
        {
            get
            {
                return this.dialogUpdateTrigger;
            }

            set
            {
                this.Set("DialogUpdateTrigger", ref this.dialogUpdateTrigger, value);
            }
        }

        public List<SensorInstance> DialogSyncSensors
        {
            get 
            { 
                return this.dialogSyncSensors; 
            }
            
            set 
            { 
                this.Set("DialogSyncSensors", ref this.dialogSyncSensors, value); 
            }
        }

        public DateTime DialogTimestamp
        {
            get
            {
                return this.dialogTimestamp;
            }

            set
            {
                this.Set("DialogTimestamp", ref this.dialogTimestamp, value);
            }
        }

        public string ModuleName
        {
            get 
            { 
                return this.moduleName; 
            }
        }

        public bool IsAnimationEnabled
        {
            get 
            { 
                return this.isAnimationEnabled; 
            }
            
            set 
            { 
                this.Set("IsAnimationEnabled", ref this.isAnimationEnabled, value); 
            }
        }

        public List<ComboboxItemBase<DramLedSpeedDirection>> LedSpeedDirectionModes { get; set; }
        public List<ComboboxItemBase<DramLedSyncDelay>> LedSyncDelays { get; set; }

        /// <summary>
        /// Loads the stored settings lazily on first read. Later reads return the cached object
        /// until a reset, a save or a sibling refresh replaces it.
        /// </summary>
        protected DramBaseLedSyncSetSettings BaseLedSettings
        {
            get
            {
                if (this.baseLedSettings == null)
                {
                    this.ReadSettings();
                }

                return this.baseLedSettings;
            }
        }

        /// <summary>
        /// Passed to the communication helper so the sent data states which kind of LED it
        /// describes.
        /// </summary>
        protected abstract DramLedType LedType { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Reports unsaved settings when the base class does, or when GetCurrentSettings returns
        /// null because no stored entry exists for this sensor.
        /// </summary>
        public override bool HasUnsavedProfileSettings()
        {
            return base.HasUnsavedProfileSettings() || this.GetCurrentSettings() == null;
        }

        /// <summary>
        /// Resends the cached settings to the device. It then returns the sensor keys from a fresh
        /// read of the stored settings, not from the cache.
        /// </summary>
        public List<SensorInstance> OnProfile()
        {
            this.SendDataToServer();

            return this.GetCurrentSettings().Sensors;
        }

        protected abstract DramBaseLedSyncSetSettings GetCurrentSettings();
        protected abstract DramBaseLedSyncSetSettings CreateSettingsFromCurrentState();
        protected abstract void SaveSettings();

        /// <summary>
        /// The base reset runs first. The stored settings are then reloaded, so the Dialog* values
        /// below start from the persisted state and any unsaved dialog edits are discarded.
        /// </summary>
        protected override void InternalResetDialogData()
        {
            base.InternalResetDialogData();
            this.baseLedSettings = this.GetCurrentSettings();

            this.DialogSpeed = this.Speed;
            this.DialogLedSyncDelay = this.LedSyncDelay;
            this.DialogLedSpeedDirection = this.LedSpeedDirection;
            this.DialogIsSync = this.IsSync;
            this.DialogLedSyncDelay = this.LedSyncDelay;
            this.DialogLedSpeedDirection = this.LedSpeedDirection;
            // ToList copies the keys, so the select and unselect commands edit the dialog list
            // without changing the stored settings list.
            this.DialogSyncSensors = this.SyncSensors.ToList();
            this.InitInternalSettings();
        }

        /// <summary>
        /// Order matters here. The new settings object must be in the field before SaveSettings
        /// runs, because subclasses persist CurrentLedSettings, which reads that field. Sending
        /// afterwards transmits that same object.
        /// </summary>
        protected override void InternalSaveDialogData()
        {
            base.InternalSaveDialogData();
            this.baseLedSettings = this.CreateSettingsFromCurrentState();

            this.SaveSettings();
            this.SendDataToServer();
            this.RaisePropertyChanged(() => this.Value);

            // Requires the parent to be a DramLedViewModel whose sensors all derive from this
            // class. Each sibling rereads its stored settings, so sensors affected by this save
            // pick up the new values. The expression names the Value property, so the change is
            // raised on the sibling even though it is written with this.
            foreach(var dramLedColorSensor in ((this.ParentDevice as Dram.DramLedViewModel).Sensors.Cast<DramBaseLedColorSensorViewModel>()).ToList())
            {
                dramLedColorSensor.ReadSettings();
                dramLedColorSensor.RaisePropertyChanged(() => this.Value);

                if (dramLedColorSensor != null)
                {
                    // The affected sensors are this one plus every sensor whose key is in the
                    // saved Sensors list. For example, saving sensor A with Sensors [A, C] clears
                    // the alert state on A and C but leaves B unchanged.
                    if (dramLedColorSensor.Equals(this) || (this.baseLedSettings != null && this.baseLedSettings.Sensors.Contains(dramLedColorSensor.InstanceKey)))
                    {
                        dramLedColorSensor.IsAlertStateEnabled = false;

                        if (this.isAnimationEnabled)
                        {
                            // Assigns true and then false. A trigger that starts false therefore
                            // raises two change notifications and always ends false, giving each
                            // affected sensor a momentary change while animation is enabled.
                            dramLedColorSensor.DialogUpdateTrigger = !(dramLedColorSensor.DialogUpdateTrigger = true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds communication data from the cached settings, the parent device's key and the
        /// subclass LED type, then hands it to the data service. It sends whatever is cached, so
        /// the field must be loaded or replaced before calling.
        /// </summary>
        protected void SendDataToServer()
        {
            var commData = CyvaVan.Common.Shared.DevicesData.DramCommunicationDataHelper.CreateLedCommunicationDataFromSettings(this.baseLedSettings, this.ParentDevice.InstanceKey, LedType);
            this.AppServices.DataService.SendControlData(commData);
        }

        private void ReadSettings()
        {
            this.baseLedSettings = this.GetCurrentSettings();
        }

        /// <summary>
        /// Ignores null and any key already present, so the list holds no duplicates. The list is
        /// changed in place, so no DialogSyncSensors change notification is raised.
        /// </summary>
        private void OnSelectSensor(ISensorViewModel sensor)
        {
            if (sensor != null && !this.DialogSyncSensors.Contains(sensor.InstanceKey))
            {
                this.DialogSyncSensors.Add(sensor.InstanceKey);
            }
        }

        /// <summary>
        /// Removes the key if it is present. A null sensor or an absent key is ignored.
        /// </summary>
        private void OnUnselectSensor(ISensorViewModel sensor)
        {
            if (sensor != null && this.DialogSyncSensors.Contains(sensor.InstanceKey))
            {
                this.DialogSyncSensors.Remove(sensor.InstanceKey);
            }
        }

        /// <summary>
        /// Copies the app-wide mimic animation setting. This flag decides whether a save pulses
        /// DialogUpdateTrigger on the affected sensors.
        /// </summary>
        private void InitInternalSettings()
        {
            this.IsAnimationEnabled = this.AppServices.AppSettings.ClinkSettings.EnableMimicAnimation;
        }

        #endregion
    }
}
