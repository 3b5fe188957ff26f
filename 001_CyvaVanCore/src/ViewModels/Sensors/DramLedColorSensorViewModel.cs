/*
 * Single-color DRAM LED sensor view model that adds a mode (Static or Pulse) and a brightness to
 * the shared DRAM LED logic. It reads and saves them through the app settings' single-color
 * sync-set entries and reports DramLedType.SingleColor for device communication. The base class
 * drives the dialog reset and save flow and calls the overrides here.
 */
namespace CyvaVan.Core.ViewModels.Sensors
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CyvaVan.Common.DevicesDefinitions.Dram;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.Led;
    using CyvaVan.Core.Services;
    using CyvaVan.Core.Utils;

    public class DramLedColorSensorViewModel : DramBaseLedColorSensorViewModel
    {
        #region Fields

        private DramLedMode dialogMode;
        private int dialogBrightness;

        #endregion

        #region Constructors

        public DramLedColorSensorViewModel(DeviceViewModelBase parent, string sensorName, int index, IAppCommonServices appCommonServices)
            : base(parent, sensorName, appCommonServices, index)
        {
            this.Modes = new List<ComboboxItemBase<DramLedMode>>
            {
                new ComboboxItemBase<DramLedMode>(this.AppServices.StringProvider.GetString("DramMode.Static"), DramLedMode.Static),
                new ComboboxItemBase<DramLedMode>(this.AppServices.StringProvider.GetString("DramMode.Pulse"), DramLedMode.Pulse)
            };

            this.RegisterInPool();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Typed view of the cached settings. The as cast yields null if the stored object is not a
        /// DramLedSyncSetSettings, and Mode and Brightness depend on it being non-null.
        /// </summary>
        public DramLedSyncSetSettings CurrentLedSettings
        {
            get
            {
                return this.BaseLedSettings as DramLedSyncSetSettings;
            }
        }

        public DramLedMode Mode
        {
            get
            {
                return this.CurrentLedSettings.Mode;
            }
        }

        public int Brightness
        {
            get
            {
                return this.CurrentLedSettings.Brightness;
            }
        }

        public DramLedMode DialogMode
        {
            get
            {
                return this.dialogMode;
            }
            set
            {
                this.Set("DialogMode", ref this.dialogMode, value);
            }
        }

        public int DialogBrightness
        {
            get
            {
                return this.dialogBrightness;
            }

            set
            {
                this.Set("DialogBrightness", ref this.dialogBrightness, value);
            }
        }
        public List<ComboboxItemBase<DramLedMode>> Modes { get; set; }

        protected override DramLedType LedType
        {
            get
            {
                return DramLedType.SingleColor;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// The base reset runs first because it reloads the cached settings that Mode and
        /// Brightness read.
        /// </summary>
        protected override void InternalResetDialogData()
        {
            base.InternalResetDialogData();

            this.DialogMode = this.Mode;
            this.DialogBrightness = this.Brightness;

        }

        protected override DramBaseLedSyncSetSettings GetCurrentSettings()
        {
            return AppServices.AppSettings.GetDramLedSyncSetSettings(this.InstanceKey);
        }

        protected override DramBaseLedSyncSetSettings CreateSettingsFromCurrentState()
        {
            // The sensor list is copied with ToList, so clearing Sensors below leaves
            // DialogSyncSensors untouched.
            var newSettings = new DramLedSyncSetSettings(this.InstanceKey)
            {
                Mode = this.DialogMode,
                Brightness = this.DialogBrightness,
                Speed = this.DialogSpeed,
                IsSync = this.DialogIsSync,
                LedSyncDelay = this.DialogLedSyncDelay,
                LedSpeedDirection = this.DialogLedSpeedDirection,
                Sensors = this.DialogSyncSensors.ToList()
            };

            // Without sync, the sensor list is cut down to this sensor alone. For example, dialog
            // keys [A, B] on sensor A with IsSync false are saved as [A].
            if (!newSettings.IsSync)
            {
                newSettings.Sensors.Clear();
                newSettings.Sensors.Add(this.InstanceKey);
            }

            return newSettings;
        }

        protected override void SaveSettings()
        {
            // Saves the cached object, which InternalSaveDialogData has just replaced with the one
            // built above.
            AppServices.AppSettings.SaveDramLedSyncSetSettings(this.CurrentLedSettings);
        }

        #endregion
    }
}
