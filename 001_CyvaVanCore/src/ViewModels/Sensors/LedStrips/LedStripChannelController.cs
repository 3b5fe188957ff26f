/*
 * Static helpers that spread one LED strip channel's parameters to the other channels of the same
 * dialog, and that check whether a strip already has stored settings. OverrideChannelParameters
 * copies only when forced or when the group is the dialog's main part of a BarbudaAntigua LED
 * device. It then calls OverrideParameters, which hands every other group in the parent's
 * DialogLedStripGroups to CopyParameters.
 */
using System;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Core.Services;
using CyvaVan.Core.Settings;
using CyvaVan.Core.Utils;

namespace CyvaVan.Core.ViewModels.Sensors.LedStrips
{
  public static class LedStripChannelController
  {
    public static bool HasStoredSettings(DeviceInstance deviceInfo, IReadableSettings settingsSource, ProDeviceLedStripIndexType index)
    {
      // Rebuilds the sensor key used for stored settings. The index is zero-based, so index 0
      // gives the name "LED #1".
      var sensorInfo = new SensorInstance(deviceInfo, string.Format("{0} #{1}", "LED", (int)index + 1));
      return settingsSource.GetLedStripGeneralSettings(sensorInfo) != null;
    }

    /// <summary>
    /// Overrides properties for all channels after values have been changed using Qinfinity wizard.
    /// </summary>
    /// <param name="groupViewModel">Group view model.</param>
    /// <returns>True if the leds are overridden, False otherwise.</returns>
    public static bool OverrideChannelParameters(LedStripGroupViewModel groupViewModel, bool force = false)
    {
      // A null group returns false. Without force, a group on a device that is not a
      // BarbudaAntigua LED device has no main group, so nothing is copied.
      var isOverridden = false;
      if (groupViewModel != null)
      {
        var mainGroup = GetDialogMainGroup(groupViewModel);
        if (force || mainGroup != null && groupViewModel.Equals(mainGroup))
        {
          OverrideParameters(groupViewModel);
          isOverridden = true;
        }
      }

      return isOverridden;
    }

    public static void SelectFirstItemInChannel(LedStripGroupViewModel groupViewModel)
    {
      if (groupViewModel != null && groupViewModel.ParentViewModel != null && groupViewModel.ParentDevice is BarbudaAntigua.BarbudaAntiguaLedDeviceViewModelBase)
      {
        // Deferred on the WPF dispatcher at Background priority, so the selection runs after work
        // queued at higher priorities, such as binding and layout.
        System.Windows.Application.Current.Dispatcher.BeginInvoke(
          System.Windows.Threading.DispatcherPriority.Background,
          new Action(
            () =>
            {
              ((BarbudaAntigua.BarbudaAntiguaLedDeviceViewModelBase) groupViewModel.ParentDevice).SelectFirstItem(groupViewModel.ParentViewModel, true);
            }));
      }
    }

    /// <summary>
    /// Overrides properties for manipulated LED strip group to all LED strip groups.
    /// </summary>
    /// <param name="groupViewModel">Group view model.</param>
    public static void OverrideParameters(LedStripGroupViewModel groupViewModel)
    {
      if (groupViewModel != null)
      {
        LedStripSensorViewModelBase viewModelBase = groupViewModel.ParentViewModel;
        // Equals excludes the source group from the targets. ParentViewModel must be set, since it
        // is dereferenced here.
        foreach (var groupToCopy in viewModelBase.DialogLedStripGroups.Where(g => !g.Equals(groupViewModel)))
        {
          CopyParameters(groupViewModel, groupToCopy);
        }
      }
    }

    /// <summary>
    /// Copies parameters of the channel.
    /// </summary>
    /// <param name="groupFrom">The source group.</param>
    /// <param name="groupTo">The target group.</param>
    public static void CopyParameters(LedStripGroupViewModel groupFrom, LedStripGroupViewModel groupTo)
    {
      // A null on either side makes this a no-op.
      if (groupFrom != null && groupTo != null)
      {
        groupTo.CopyChannelParametersFrom(groupFrom);
      }
    }

    /// <summary>
    /// Returns null when the parent device is not a BarbudaAntigua LED device.
    /// </summary>
    private static LedStripGroupViewModel GetDialogMainGroup(LedStripGroupViewModel groupViewModel)
    {
      LedStripGroupViewModel mainGroup = null;
      var parentDevice = groupViewModel.ParentDevice as BarbudaAntigua.BarbudaAntiguaLedDeviceViewModelBase;
      if (parentDevice != null)
      {
        mainGroup = parentDevice.DialogMainPart;
      }

      return mainGroup;
    }
  }
}
