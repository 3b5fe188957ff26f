/*
 * View model for a Coolit LED color sensor. It keeps the saved colors, mode and temperature
 * thresholds in app settings and edits copies of them through the Dialog properties. Reads go
 * through CurrentSettings, which falls back to a default when nothing is stored. The dialog fields
 * are filled from those settings on reset and written back as a new settings object on save.
 * TempChangedAction keeps the dialog thresholds in non-decreasing order as one point changes. The
 * copy overrides push this sensor's configuration into other Coolit LED sensors and into profiles
 * other than the current one.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using CyvaVan.Common.DevicesDefinitions.Coolit;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.Services;
using CyvaVan.Core.Settings;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.Coolit;
using CyvaVan.Core.ViewModels.Interfaces;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using CyvaVan.Core.ViewModels.Sensors.Fans;

namespace CyvaVan.Core.ViewModels.Sensors
{
  /// <summary>
  /// LED sensor for Coolit cooler
  /// </summary>
  public class CoolitLedColorSensorViewModel : LedColorSensorViewModelBase, ICoolitSensor, IAnimatable
  {
    /// <summary>
    /// Working copy of the colors edited in the dialog; it reaches settings only through
    /// InternalSaveDialogData.
    /// </summary>
    private ObservableCollection<RgbColor> dialogColors;

    /// <summary>
    /// Dialog copy of the thresholds in dialog units: it is filled through
    /// ConvertToDialogTemperature and converted back with ConvertFromDialogTemperature when
    /// settings are built.
    /// </summary>
    private List<byte> dialogTemperatures;

    private CoolitLedMode dialogMode;

    private bool isAnimationEnabled;

    public CoolitLedColorSensorViewModel(CoolitSensorID sensorId, DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices)
      : base(parent, sensorName, appCommonServices)
    {
      SensorId = sensorId;

      // Registers the sensor first, then seeds Value from the first stored color and reads the
      // animation flag from app settings.
      RegisterInPool();
      UpdateValue();
      InitInternalSettings();
    }

    #region Implementation of ICoolitSensor

    /// <summary>
    /// The getter queries AppSettings on every access, so each read of Colors, Temperatures or Mode
    /// fetches again. A missing entry yields a fresh default for InstanceKey that is not stored
    /// until the setter runs.
    /// </summary>
    public CoolitLedSettings CurrentSettings
    {
      get
      {
        return AppServices.AppSettings.GetCoolitLedSettings(InstanceKey) ??
               CoolitLedSettings.CreateDefault(InstanceKey);
      }

      set
      {
        AppServices.AppSettings.SaveCoolitLedSettings(value);
      }
    }

    public CoolitSensorID SensorId { get; private set; }

    public override GroupSupportType GroupSupportType => GroupSupportType.ReadWrite;

    #region Implementation of ICoolitSensor

    public List<RgbColor> Colors => CurrentSettings.Colors;

    /// <summary>
    /// Builds a new converted list on each call, so changing the result does not change stored
    /// settings.
    /// </summary>
    public List<byte> Temperatures => CurrentSettings.Temperatures.Select(t => ConvertToDialogTemperature(t)).ToList();

    public CoolitLedMode Mode => CurrentSettings.Mode;

    #endregion
    #endregion

    #region IAnimatable

    #region Implementation of IAnimatable

    /// <summary>
    /// Gets or sets value indication whether this instance of IAnimatable is in animation mode.
    /// </summary>
    /// <value>The value indication whether this instance of IAnimatable is animation enabled.</value>
    public bool IsAnimationEnabled
    {
      get
      {
        return isAnimationEnabled;
      }

      set
      {
        Set(ref isAnimationEnabled, value, false);
      }
    }

    #endregion

    #endregion

    #region Dialog implementation

    public ObservableCollection<RgbColor> DialogColors
    {
      get
      {
        return dialogColors;
      }

      set
      {
        Set(ref dialogColors, value, false);
      }
    }

    public List<byte> DialogTemperatures
    {
      get
      {
        return dialogTemperatures;
      }

      set
      {
        Set(ref dialogTemperatures, value, false);
      }
    }

    public CoolitLedMode DialogMode
    {
      get
      {
        return dialogMode;
      }

      set
      {
        Set(ref dialogMode, value, false);
      }
    }

    /// <summary>
    /// A new list is built on every get, with localized text from the StringProvider; the order
    /// here is the order offered in the combo box.
    /// </summary>
    public List<ComboboxItemBase<CoolitLedMode>> Modes
    {
      get
      {
        return new List<ComboboxItemBase<CoolitLedMode>>()
                 {
                   new ComboboxItemBase<CoolitLedMode>(CoolitLedMode.Static.ToString(AppServices.StringProvider), CoolitLedMode.Static),
                   new ComboboxItemBase<CoolitLedMode>(CoolitLedMode.TwoColor.ToString(AppServices.StringProvider), CoolitLedMode.TwoColor),
                   new ComboboxItemBase<CoolitLedMode>(CoolitLedMode.FourColor.ToString(AppServices.StringProvider), CoolitLedMode.FourColor),
                   new ComboboxItemBase<CoolitLedMode>(CoolitLedMode.TemperatureBased.ToString(AppServices.StringProvider), CoolitLedMode.TemperatureBased),
                 };
      }
    }

    #endregion

    /// <summary>
    /// Requires Colors to hold at least one entry, as UpdateValue also does.
    /// </summary>
    public override RgbColor MainLed => Colors[0];

    public override CopyConfigurationMode CopyConfigurationMode => CopyConfigurationMode.AllProfiles;

    public override ISensorViewModel GetDefaultGroup()
    {
      return GetCpuTemp();
    }

    /// <summary>
    /// Builds settings from the dialog fields and persists them, then runs the base save. Mode and
    /// MainLed are raised afterwards because both are computed from the newly stored settings.
    /// </summary>
    protected override void InternalSaveDialogData()
    {
      CoolitLedSettings settings = CreateSettingsFromCurrentState();
      CurrentSettings = settings;
      base.InternalSaveDialogData();
      RaisePropertyChanged(() => Mode);
      RaisePropertyChanged(() => MainLed);
    }

    /// <summary>
    /// Discards edits by reloading the dialog fields from stored settings. The lists are copied, so
    /// later dialog edits do not touch the values read from settings.
    /// </summary>
    protected override void InternalResetDialogData()
    {
      base.InternalResetDialogData();
      DialogColors = new ObservableCollection<RgbColor>(Colors);
      DialogTemperatures = Temperatures.ToList();
      DialogMode = Mode;
      InitInternalSettings();
      RaisePropertyChanged(() => Mode);
      RaisePropertyChanged(() => MainLed);
    }

    public override bool HasUnsavedProfileSettings()
    {
      // Also reports unsaved settings when nothing is stored for this sensor yet, which is when
      // CurrentSettings returns a default.
      return base.HasUnsavedProfileSettings() || AppServices.AppSettings.GetCoolitLedSettings(InstanceKey) == null;
    }

    public void UpdateValue()
    {
      Value = Colors[0];
    }

    #region Graph edit methods

    /// <summary>
    /// Keeps DialogTemperatures non-decreasing after the point at idx changed. A raised point lifts
    /// every later point below it; a lowered point pulls down every earlier point above it.
    /// Example: [30,40,50,60] with idx 1 going from 40 to 55 gives index 2 = 55 and leaves 60, so
    /// the result is [30,55,55,60].
    /// </summary>
    public void TempChangedAction(int idx, byte oldValue, byte newValue)
    {
      bool isTempIncreased = newValue > oldValue;
      if (isTempIncreased)
      {
        for (int i = idx + 1; i < DialogTemperatures.Count; i++)
        {
          if (DialogTemperatures[idx] > DialogTemperatures[i])
          {
            dialogTemperatures[i] = DialogTemperatures[idx];
          }
        }
      }
      else
      {
        for (int i = idx - 1; i > -1; i--)
        {
          if (DialogTemperatures[idx] < DialogTemperatures[i])
          {
            dialogTemperatures[i] = DialogTemperatures[idx];
          }
        }
      }

      // Notifies after the in-place edits, since the list reference itself stays the same.
      RaisePropertyChanged(() => DialogTemperatures);
    }

    #endregion

    #region Copy to device
    #region Overrides of SensorViewModelBase

    public override bool CanCopyToSensor(ISensorViewModel device)
    {
      return device is CoolitLedColorSensorViewModel;
    }

    /// <summary>
    /// Resets the target's dialog, then overwrites its dialog fields with this sensor's stored
    /// colors, mode, thresholds and group. The target still has to save for them to be persisted.
    /// </summary>
    protected override void OnCopyToSensor(ISensorViewModel sensor)
    {
      CoolitLedColorSensorViewModel vmColor = sensor as CoolitLedColorSensorViewModel;
      vmColor.ResetDialogData();
      vmColor.DialogColors = new ObservableCollection<RgbColor>(Colors);
      vmColor.DialogGroup = Group;
      vmColor.DialogMode = Mode;
      vmColor.DialogTemperatures = Temperatures;
    }

    /// <summary>
    /// Writes the targets' dialog state straight into the settings of each selected profile except
    /// the current one. Group links point at this sensor's DialogGroup and are skipped when it is
    /// null. Each target's SaveWithNotification then handles the current profile.
    /// </summary>
    protected override void OnCopiedToSensors(List<ISensorViewModel> sensors, List<ProfileViewModel> profiles)
    {
      var colorViewModels = sensors.Where(s => CanCopyToSensor(s)).OfType<CoolitLedColorSensorViewModel>().ToList();
      var profilesOtherThenCurrent = profiles.Where(p => p.Id != AppServices.AppSettings.CurrentProfile);
      foreach (var profile in profilesOtherThenCurrent)
      {
        var settingsToSave = new List<CoolitLedSettings>();
        var groupSettings = new List<GroupSetting>();
        foreach (var coolitLedColorSensor in colorViewModels)
        {
          settingsToSave.Add(coolitLedColorSensor.CreateSettingsFromCurrentState());
          if (coolitLedColorSensor.GroupSupportType == GroupSupportType.ReadWrite &&
              DialogGroup != null)
          {
            groupSettings.Add(new GroupSetting()
            {
              Instance = coolitLedColorSensor.InstanceKey,
              Temp     = DialogGroup.InstanceKey,
            });
          }
        }

        AppServices.AppSettings.SaveCoolitLedProfileSettings(settingsToSave, profile.Id);
        AppServices.AppSettings.SaveGroupProfileSettings(groupSettings, profile.Id);
      }

      foreach (var colorViewModel in colorViewModels)
      {
        colorViewModel.SaveWithNotification();
      }
    }

    #endregion
    #endregion

    #region Private methods

    private void InitInternalSettings()
    {
      // Mirrors the global mimic-animation setting; it runs at construction and after every dialog
      // reset.
      IsAnimationEnabled = AppServices.AppSettings.ClinkSettings.EnableMimicAnimation;
    }

    /// <summary>
    /// Converts the thresholds back to stored units. DialogColors and DialogTemperatures must
    /// already be filled, which InternalResetDialogData does.
    /// </summary>
    private CoolitLedSettings CreateSettingsFromCurrentState()
    {
      var settings = new CoolitLedSettings(InstanceKey)
                     {
                       Colors = DialogColors.ToList(),
                       Mode   = DialogMode,
                       Temperatures = DialogTemperatures.Select(t => ConvertFromDialogTemperature(t)).ToList()
                     };
      return settings;
    }

    #endregion
  }
}
