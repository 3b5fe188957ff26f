/*
 * Process-wide cache of combo box items for temperature sensors offered as groups. The same item
 * object is returned for a sensor across calls, and its label can be updated in place.
 */
using System;
using CyvaVan.Core.Utils;
using System.Collections.Generic;
using System.Linq;

namespace CyvaVan.Core.ViewModels.Sensors
{
  public class GroupsCache
  {
    /// <summary>
    /// Lazy creates the single instance on first access to Instance, with thread-safe
    /// initialization by default.
    /// </summary>
    private static Lazy<GroupsCache> instance = new Lazy<GroupsCache>(() => new GroupsCache());
    private List<ComboboxItemBase<ISensorViewModel>> groupsCache = new List<ComboboxItemBase<ISensorViewModel>>();

    private GroupsCache()
    {
    }

    public static GroupsCache Instance
    {
      get
      {
        return instance.Value;
      }
    }

    /// <summary>
    /// Rebuilt on each get from the current temperature view. Existing items are reused by
    /// reference match on the sensor, and new sensors get an item that is added to the cache.
    /// Cached items for sensors no longer listed stay cached but are not returned.
    /// </summary>
    public List<ComboboxItemBase<ISensorViewModel>> Groups
    {
      get
      {
        var groups = new List<ComboboxItemBase<ISensorViewModel>>();
        var list = ViewModelLocator.TempView.Cast<TemperatureSensorViewModel>().ToList();
        foreach (var sensor in list)
        {
          var sensorViewModel = groupsCache.FirstOrDefault(g => g.Value == sensor);
          if (sensorViewModel == null)
          {
            sensorViewModel = new ComboboxItemBase<ISensorViewModel>(GetSensorText(sensor), sensor);
            groupsCache.Add(sensorViewModel);
          }

          groups.Add(sensorViewModel);
        }

        return groups;
      }
    }

    /// <summary>
    /// Does nothing for a sensor that has no cached item yet.
    /// </summary>
    public void UpdateName(ISensorViewModel sensor)
    {
      var sensorViewModel = groupsCache.FirstOrDefault(g => g.Value == sensor);
      if (sensorViewModel != null)
      {
        sensorViewModel.Text = GetSensorText(sensor);
      }
    }

    private string GetSensorText(ISensorViewModel sensor)
    {
      // Label is the device title built from the name prefix and device number, followed by the
      // sensor name.
      return string.Format("{0} {1}", SensorHelper.GetDeviceTitle(sensor.ParentDevice.DeviceNameForSensorPrefix, sensor.ParentDevice.DeviceNumber), sensor.Name);
    }
  }
}
