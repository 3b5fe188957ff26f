/*
 * Presents an LED as a sensor tile with selectable lighting modes, a color list, a speed, and a
 * temperature mode driven by three colors and three thresholds. Stored values are read through
 * CurrentLedSettings on each access. Edits go to Dialog* fields, which ResetDialogValues fills
 * from this instance's storage, either for itself on reset or for a target sensor on copy. The
 * three threshold setters keep their temperatures strictly ascending by pushing neighbours apart.
 * Saving stores a new settings object built from the dialog fields and flips DialogUpdateTrigger
 * when animation is on. It then hands this sensor's GroupSetting to each fan sensor in the parent
 * device's "Main" view.
 */
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Core.Services;
using CyvaVan.Core.Settings;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.Interfaces;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using CyvaVan.Core.ViewModels.Sensors.Fans;

namespace CyvaVan.Core.ViewModels.Sensors
{
    public class AsetekProLedColorSensorViewModel : LedColorSensorViewModelBase, IAnimatable, IAsetekProSensor
    {
        /// <summary>
        /// Shared 1 to 7 sequence exposed by ColorNumbers; one array serves every instance.
        /// </summary>
        private static readonly int[] colorNumbers = Enumerable.Range(1, 7).ToArray();
        private bool isAnimationEnabled;
        private AsetekProLedMode dialogMode;
        private List<RgbColor> dialogColors;
        private RgbColor dialogSingleColor;
        private int dialogNumberOfColors;
        private AsetekCoolerProSpeedMode dialogSpeed;
        private float dialogLedTempFirst;
        private float dialogLedTempSecond;
        private float dialogLedTempThird;
        private RgbColor dialogLedColorThird;
        private RgbColor dialogLedColorSecond;
        private RgbColor dialogLedColorFirst;
        private SensorInstance groupInstanceKey;
        private bool dialogUpdateTrigger;

        public AsetekProLedColorSensorViewModel(AsetekProSensorID sensorId, DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices)
            : base(parent, sensorName, appCommonServices, sensorOrderNumber: -1)
        {
            // Built from the parent device key and the "Fan" name, and returned by the
            // GroupInstanceKey override in place of this sensor's own key.
            groupInstanceKey = new SensorInstance(InstanceKey.ParentDevice, "Fan");
            SensorId = sensorId;

            // Mode choices in display order, each labelled from the string provider; DialogMode
            // holds the selected AsetekProLedMode value.
            Modes = new List<ComboboxItemBase<AsetekProLedMode>>
            {
                new ComboboxItemBase<AsetekProLedMode>(AppServices.StringProvider.GetString("AsetekProMode.Static"),
                    AsetekProLedMode.Static),
                new ComboboxItemBase<AsetekProLedMode>(AppServices.StringProvider.GetString("AsetekProMode.Blink"),
                    AsetekProLedMode.Blink),
                new ComboboxItemBase<AsetekProLedMode>(AppServices.StringProvider.GetString("AsetekProMode.ColorPulse"),
                    AsetekProLedMode.ColorPulse),
                new ComboboxItemBase<AsetekProLedMode>(AppServices.StringProvider.GetString("AsetekProMode.ColorShift"),
                    AsetekProLedMode.ColorShift),
                new ComboboxItemBase<AsetekProLedMode>(AppServices.StringProvider.GetString("AsetekProMode.Rainbow"),
                    AsetekProLedMode.Rainbow),
                new ComboboxItemBase<AsetekProLedMode>(AppServices.StringProvider.GetString("AsetekProMode.Temperature"),
                    AsetekProLedMode.Temperature)
            };

            RegisterInPool();

            InitInternalSettings();
        }

        public int[] ColorNumbers
        {
            get { return colorNumbers; }
        }

        public AsetekProLedMode DialogMode
        {
            get { return dialogMode; }
            set { Set(ref dialogMode, value, propertyName: "DialogMode"); }
        }

        public AsetekProLedMode Mode
        {
            get { return CurrentLedSettings.Mode; }
        }

        /// <summary>
        /// The tile's main color is the stored SingleColor.
        /// </summary>
        public override RgbColor MainLed
        {
            get { return CurrentLedSettings.SingleColor; }
        }

        public AsetekCoolerProSpeedMode SpeedMode
        {
            get { return CurrentLedSettings.SpeedMode; }
        }

        public int NumberOfColors
        {
            get { return CurrentLedSettings.NumberOfColors; }
        }

        public List<RgbColor> TempModeColors
        {
            get { return CurrentLedSettings.TempModeColors; }
        }

        public List<RgbColor> DialogColors
        {
            get { return dialogColors; }
            set { Set(ref dialogColors, value, propertyName: "DialogColors"); }
        }

        public RgbColor DialogSingleColor
        {
            get { return dialogSingleColor; }
            set { Set(ref dialogSingleColor, value, propertyName: "DialogSingleColor"); }
        }

        /// <summary>
        /// Looked up by InstanceKey on every get and saved on every set, so Mode, MainLed,
        /// SpeedMode, NumberOfColors, Colors and TempModeColors show stored values, not dialog
        /// edits.
        /// </summary>
        public AsetekProLedColorSensorSettings CurrentLedSettings
        {
            get { return AppServices.AppSettings.GetAsetekProLedColorSensorSettings(InstanceKey); }
            set { AppServices.AppSettings.SaveAsetekProLedColorSettings(value); }
        }

        public override CopyConfigurationMode CopyConfigurationMode
        {
            get { return CopyConfigurationMode.AllProfiles; }
        }

        public List<RgbColor> Colors
        {
            get { return CurrentLedSettings.Colors; }
        }

        public int DialogNumberOfColors
        {
            get { return dialogNumberOfColors; }
            set { Set(ref dialogNumberOfColors, value, propertyName: "DialogNumberOfColors"); }
        }

        public RgbColor DialogLedColorFirst
        {
            get { return dialogLedColorFirst; }
            set { Set(ref dialogLedColorFirst, value, propertyName: "DialogLedColorFirst"); }
        }

        public RgbColor DialogLedColorSecond
        {
            get { return dialogLedColorSecond; }
            set { Set(ref dialogLedColorSecond, value, propertyName: "DialogLedColorSecond"); }
        }

        public RgbColor DialogLedColorThird
        {
            get { return dialogLedColorThird; }
            set { Set(ref dialogLedColorThird, value, propertyName: "DialogLedColorThird"); }
        }

        /// <summary>
        /// Raising the first threshold pushes the others up, keeping first below second below
        /// third, and the change cascades through the other setters. Example with 30, 40, 50:
        /// setting 55 makes Second 56, whose setter makes Third 57, giving 55, 56, 57. The checks
        /// run only when Set reports a change.
        /// </summary>
        public float DialogLedTempFirst
        {
            get { return dialogLedTempFirst; }
            set
            {
                if (Set(ref dialogLedTempFirst, value, propertyName: "DialogLedTempFirst"))
                {
                    if (DialogLedTempFirst >= DialogLedTempSecond)
                    {
                        DialogLedTempSecond = DialogLedTempFirst + 1f;
                    }
                    if (DialogLedTempFirst >= DialogLedTempThird)
                    {
                        DialogLedTempThird = DialogLedTempFirst + 1f;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the second threshold between its neighbours. At or below First, it moves First to
        /// one less; at or above Third, it moves Third to one more. Example with 30, 40, 50:
        /// setting 25 gives 24, 25, 50.
        /// </summary>
        public float DialogLedTempSecond
        {
            get { return dialogLedTempSecond; }
            set
            {
                if (Set(ref dialogLedTempSecond, value, propertyName: "DialogLedTempSecond"))
                {
                    if (DialogLedTempSecond <= DialogLedTempFirst)
                    {
                        DialogLedTempFirst = DialogLedTempSecond - 1f;
                    }
                    if (DialogLedTempSecond >= DialogLedTempThird)
                    {
                        DialogLedTempThird = DialogLedTempSecond + 1f;
                    }
                }
            }
        }

        /// <summary>
        /// Lowering the last threshold pulls both others down, First before Second. Example with
        /// 30, 40, 50: setting 25 makes First 24, then Second 24, whose setter moves First to 23,
        /// giving 23, 24, 25.
        /// </summary>
        public float DialogLedTempThird
        {
            get { return dialogLedTempThird; }
            set
            {
                if (Set(ref dialogLedTempThird, value, propertyName: "DialogLedTempThird"))
                {
                    if (DialogLedTempThird <= DialogLedTempFirst)
                    {
                        DialogLedTempFirst = DialogLedTempThird - 1f;
                    }
                    if (DialogLedTempThird <= DialogLedTempSecond)
                    {
                        DialogLedTempSecond = DialogLedTempThird - 1f;
                    }
                }
            }
        }

        /// <summary>
        /// Only its changes matter. InternalSaveDialogData flips it when animation is enabled, so
        /// anything bound to it gets a change notification.
        /// </summary>
        public bool DialogUpdateTrigger
        {
            get { return dialogUpdateTrigger; }
            set { Set(ref dialogUpdateTrigger, value, propertyName: "DialogUpdateTrigger"); }
        }

        public bool IsAnimationEnabled
        {
            get { return isAnimationEnabled; }
            set { Set(ref isAnimationEnabled, value, propertyName: "IsAnimationEnabled"); }
        }

        public List<ComboboxItemBase<AsetekProLedMode>> Modes { get; set; }

        /// <summary>
        /// Exposed as an int for binding. The enum field itself is what
        /// CreateSettingsFromCurrentState saves, and it reads the field directly.
        /// </summary>
        public int DialogSpeed
        {
            get { return (int) dialogSpeed; }
            set { Set(ref dialogSpeed, (AsetekCoolerProSpeedMode) (byte) value, propertyName: "DialogSpeed"); }
        }

        protected override SensorInstance GroupInstanceKey
        {
            get { return groupInstanceKey; }
        }

        /// <summary>
        /// Returns the first AsetekProTempSensorViewModel among the parent's sensors, or null when
        /// there is none; ParentDevice must be an AsetekCoolerProViewModel.
        /// </summary>
        public override ISensorViewModel GetDefaultGroup()
        {
            ISensorViewModel tempSensor;
            foreach (var sensor in (ParentDevice as AsetekCoolerProViewModel).Sensors)
            {
                if (sensor is AsetekProTempSensorViewModel)
                {
                    tempSensor = sensor as ISensorViewModel;
                    return tempSensor;
                }
            }
            return null;
        }

        public override GroupSupportType GroupSupportType
        {
            get { return GroupSupportType.ReadWrite; }
        }

        public AsetekProSensorID SensorId { get; private set; }

        /// <summary>
        /// Also reports unsaved settings when storage holds no LED settings for this instance yet,
        /// so a sensor without saved settings counts as changed.
        /// </summary>
        public override bool HasUnsavedProfileSettings()
        {
            return base.HasUnsavedProfileSettings() || AppServices.AppSettings.GetAsetekProLedColorSensorSettings(InstanceKey) == null;
        }

        public override bool CanCopyToSensor(ISensorViewModel device)
        {
            return device is AsetekProLedColorSensorViewModel;
        }

        /// <summary>
        /// Resets the target from its own storage; ResetDialogValues then overwrites its dialog
        /// fields and group with this sensor's stored values.
        /// </summary>
        protected override void OnCopyToSensor(ISensorViewModel sensor)
        {
            var asetekLedSensor = sensor as AsetekProLedColorSensorViewModel;
            asetekLedSensor.ResetDialogData();

            ResetDialogValues(asetekLedSensor);
        }

        /// <summary>
        /// For each profile except the current one, saves one settings object per target, built
        /// from that target's dialog fields. Because this class reports ReadWrite, it also adds a
        /// group entry linking each target to this sensor's DialogGroup when one is set. Each
        /// target then calls SaveWithNotification.
        /// </summary>
        protected override void OnCopiedToSensors(List<ISensorViewModel> sensors, List<ProfileViewModel> profiles)
        {
            List<AsetekProLedColorSensorViewModel> asetekLedSensors =
            ((from sensor in sensors where CanCopyToSensor(sensor) select sensor)).OfType
            <AsetekProLedColorSensorViewModel>().ToList();
            
            foreach (var profile in profiles.Where(profile => profile.Id != AppServices.AppSettings.CurrentProfile))
            {
                var settings = new List<AsetekProLedColorSensorSettings>();
                var ledGroups = new List<GroupSetting>();

                foreach (var device in asetekLedSensors)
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

                AppServices.AppSettings.SaveAsetekProLedColorProfileSettings(settings, profile.Id);
                AppServices.AppSettings.SaveGroupProfileSettings(ledGroups, profile.Id);
            }

            foreach (var device in asetekLedSensors)
            {
                device.SaveWithNotification();
            }
        }

        /// <summary>
        /// The base reset runs first, then this sensor's stored values are loaded into its own
        /// dialog fields.
        /// </summary>
        protected override void InternalResetDialogData()
        {
            base.InternalResetDialogData();
            ResetDialogValues(this);
        }

        /// <summary>
        /// Reads from this instance's storage but writes to the given sensor, which serves both
        /// self-reset and copying. The colors go into a new list so dialog edits do not alter the
        /// stored list. Both temperature-mode lists must hold at least three entries. The
        /// thresholds are assigned first to third through their ordering setters, so stored values
        /// that are not strictly ascending come out adjusted. Starting from 0, 0, 0 with stored 30,
        /// 40, 50, the intermediate pushes go to 30, 31, 32, then 30, 40, 41, and settle at 30, 40,
        /// 50.
        /// </summary>
        private void ResetDialogValues(AsetekProLedColorSensorViewModel sensor)
        {
            sensor.DialogGroup = Group;

            sensor.DialogMode = Mode;
            sensor.DialogNumberOfColors = CurrentLedSettings.NumberOfColors;
            sensor.DialogColors = new List<RgbColor>(Colors);
            sensor.DialogSingleColor = MainLed;
            sensor.DialogSpeed = (int) CurrentLedSettings.SpeedMode;

            sensor.DialogLedColorFirst = CurrentLedSettings.TempModeColors[0];
            sensor.DialogLedColorSecond = CurrentLedSettings.TempModeColors[1];
            sensor.DialogLedColorThird = CurrentLedSettings.TempModeColors[2];
            sensor.DialogLedTempFirst = ConvertToDialogTemperature(CurrentLedSettings.TempModeTemperatures[0]);
            sensor.DialogLedTempSecond = ConvertToDialogTemperature(CurrentLedSettings.TempModeTemperatures[1]);
            sensor.DialogLedTempThird = ConvertToDialogTemperature(CurrentLedSettings.TempModeTemperatures[2]);
        }

        /// <summary>
        /// Stores the dialog state before the base save. Then it copies the resulting GroupSetting
        /// to every AsetekProFanSensorViewModel in the parent's "Main" view, so each fan holds the
        /// same GroupSetting. ParentDevice must be an AsetekCoolerProViewModel.
        /// </summary>
        protected override void InternalSaveDialogData()
        {
            CurrentLedSettings = CreateSettingsFromCurrentState();

            // The flip happens only when animation is enabled; the stored settings are the same
            // either way.
            if (isAnimationEnabled)
                DialogUpdateTrigger = !DialogUpdateTrigger;
            
            base.InternalSaveDialogData();

            var asetekCoolerProViewModel = ParentDevice as AsetekCoolerProViewModel;
            foreach (var sensor in asetekCoolerProViewModel.SensorsCollection.GetView("Main"))
            {
                if (sensor is AsetekProFanSensorViewModel)
                {
                    (sensor as AsetekProFanSensorViewModel).GroupSetting = GroupSetting;
                }
            }

        }

        /// <summary>
        /// Reads the dialog fields, so a reset or copy must have filled dialogColors first, since
        /// the list constructor throws on null. The lists are copied, NumberOfColors is narrowed to
        /// byte, and each threshold is converted from the dialog unit and cast back to float.
        /// </summary>
        private AsetekProLedColorSensorSettings CreateSettingsFromCurrentState()
        {
            return new AsetekProLedColorSensorSettings(InstanceKey)
            {
                Mode = DialogMode,
                SpeedMode = dialogSpeed,
                Sensor = InstanceKey,
                Colors = new List<RgbColor>(dialogColors),
                NumberOfColors = (byte) DialogNumberOfColors,
                SingleColor = DialogSingleColor,
                TempModeColors = new List<RgbColor>
                {
                    dialogLedColorFirst,
                    dialogLedColorSecond,
                    dialogLedColorThird
                },
                TempModeTemperatures = new List<float>
                {
                    (float) ConvertFromDialogTemperature(dialogLedTempFirst),
                    (float) ConvertFromDialogTemperature(dialogLedTempSecond),
                    (float) ConvertFromDialogTemperature(dialogLedTempThird),
                }
            };
        }

        /// <summary>
        /// Mirrors the global EnableMimicAnimation flag; runs only from the constructor.
        /// </summary>
        private void InitInternalSettings()
        {
            IsAnimationEnabled = AppServices.AppSettings.ClinkSettings.EnableMimicAnimation;
        }
    }
}
