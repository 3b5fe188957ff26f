/*
 * RGB DRAM LED sensor view model that adds an effect mode, a color count and a color list to the
 * shared DRAM LED logic. It reads and saves them through the app settings' RGB sync-set entries
 * and reports DramLedType.Rgb for device communication. Its displayed color is the first stored
 * color. Choosing ColorShift in the dialog raises a color count of 1 to 2.
 */
namespace CyvaVan.Core.ViewModels.Sensors
{
    using CyvaVan.Common.DevicesDefinitions.Dram;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.Led;
    using CyvaVan.Core.Services;
    using CyvaVan.Core.Utils;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class DramLedRgbColorSensorViewModel : DramBaseLedColorSensorViewModel
    {
        #region Fields

        private DramLedRgbMode dialogMode;
        private int dialogNumberOfColors;
        private ObservableCollection<RgbColor> dialogColors;

        #endregion

        #region Constructors

        public DramLedRgbColorSensorViewModel(DeviceViewModelBase parent, string sensorName, int index, IAppCommonServices appCommonServices)
            : base(parent, sensorName, appCommonServices, index)
        {
            // Mode choices in the order Static, ColorPulse, ColorShift and Rainbow, each with a
            // localized label.
            this.Modes = new List<ComboboxItemBase<DramLedRgbMode>>
            {
                new ComboboxItemBase<DramLedRgbMode>(this.AppServices.StringProvider.GetString("DramMode.Static"), DramLedRgbMode.Static),
                new ComboboxItemBase<DramLedRgbMode>(this.AppServices.StringProvider.GetString("DramMode.ColorPulse"), DramLedRgbMode.ColorPulse),
                new ComboboxItemBase<DramLedRgbMode>(this.AppServices.StringProvider.GetString("DramMode.ColorShift"), DramLedRgbMode.ColorShift),
                new ComboboxItemBase<DramLedRgbMode>(this.AppServices.StringProvider.GetString("DramMode.Rainbow"), DramLedRgbMode.Rainbow)
            };       
            
            this.RegisterInPool();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Typed view of the cached settings. The as cast yields null if the stored object is not a
        /// DramLedRgbSyncSetSettings, and Mode, NumberOfColors and Colors depend on it being
        /// non-null.
        /// </summary>
        public DramLedRgbSyncSetSettings CurrentLedSettings
        {
            get
            {
                return this.BaseLedSettings as DramLedRgbSyncSetSettings;
            }
        }

        public DramLedRgbMode Mode
        {
            get
            {
                return this.CurrentLedSettings.Mode;
            }
        }

        public int NumberOfColors
        {
            get
            {
                return this.CurrentLedSettings.NumberOfColors;
            }
        }

        public List<RgbColor> Colors
        {
            get
            {
                return this.CurrentLedSettings.Colors;
            }
        }

        /// <summary>
        /// Shows the first stored color, so Colors must hold at least one entry when this is read.
        /// </summary>
        public override RgbColor MainLed
        {
            get
            {
                return this.Colors[0];
            }
        }

        public DramLedRgbMode DialogMode
        {
            get
            {
                return this.dialogMode;
            }

            set
            {
                this.Set("DialogMode", ref this.dialogMode, value);
                // Runs after every assignment, even when the mode is unchanged.
                this.CorrectNumberOfColors(value);
            }
        }

        /// <summary>
        /// Only a count of 1 combined with ColorShift is corrected, and it becomes 2. Other counts
        /// and modes are left unchanged.
        /// </summary>
        private void CorrectNumberOfColors(DramLedRgbMode newMode)
        {
            if (this.DialogNumberOfColors == 1 && newMode == DramLedRgbMode.ColorShift)
            {
                this.DialogNumberOfColors = 2;
            }
        }

        public int DialogNumberOfColors
        {
            get
            {
                return this.dialogNumberOfColors;
            }

            set
            {
                this.Set("DialogNumberOfColors", ref this.dialogNumberOfColors, value);
            }
        }

        public ObservableCollection<RgbColor> DialogColors
        {
            get
            {
                return this.dialogColors;
            }

            set
            {
                this.Set("DialogColors", ref this.dialogColors, value);
            }
        }

        public List<ComboboxItemBase<DramLedRgbMode>> Modes { get; set; }

        protected override DramLedType LedType
        {
            get
            {
                return DramLedType.Rgb;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// DialogMode is set before DialogNumberOfColors, so any correction made while assigning
        /// the mode is overwritten by the stored count. For example, a stored ColorShift with 1
        /// color leaves the dialog at 1.
        /// </summary>
        protected override void InternalResetDialogData()
        {
            base.InternalResetDialogData();

            this.DialogMode = this.Mode;
            this.DialogNumberOfColors = this.NumberOfColors;
            // Copies the stored colors into a new observable collection, so dialog edits do not
            // touch the cached list.
            this.DialogColors = new ObservableCollection<RgbColor>(this.Colors);
        }

        protected override DramBaseLedSyncSetSettings GetCurrentSettings()
        {
            return AppServices.AppSettings.GetDramLedRgbSyncSetSettings(this.InstanceKey);
        }

        protected override DramBaseLedSyncSetSettings CreateSettingsFromCurrentState()
        {
            // Colors and Sensors are copied with ToList, so the saved object shares no list with
            // the dialog.
            var newSettings = new DramLedRgbSyncSetSettings(this.InstanceKey)
            {
                Mode = this.DialogMode,
                Speed = this.DialogSpeed,
                IsSync = this.DialogIsSync,
                LedSyncDelay = this.DialogLedSyncDelay,
                LedSpeedDirection = this.DialogLedSpeedDirection,
                Sensors = this.DialogSyncSensors.ToList(),
                Colors = this.DialogColors.ToList(),
                NumberOfColors = this.DialogNumberOfColors
            };

            // Without sync, only this sensor's key is kept, whatever was selected in the dialog.
            if (!newSettings.IsSync)
            {
                newSettings.Sensors.Clear();
                newSettings.Sensors.Add(this.InstanceKey);
            }

            return newSettings;
        }

        protected override void SaveSettings()
        {
            // Persists the cached object, which the base save has just replaced with the one built
            // above.
            AppServices.AppSettings.SaveDramLedRgbSyncSetSettings(this.CurrentLedSettings);
        }

        #endregion
    }
}
