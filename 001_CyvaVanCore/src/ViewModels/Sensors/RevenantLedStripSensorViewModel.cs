/*
 * LED strip sensor for a Revenant device, taking its strip index from the LED index in the sensor
 * id. The constructor loads the current value and then resets the dialog data.
 */
using CyvaVan.Core.ViewModels.Sensors.Factories;
using CyvaVan.Core.ViewModels.Sensors.LedStrips;
using CyvaVan.Core.ViewModels.Sensors.Mediators;
using CyvaVan.Core.Services;
using CyvaVan.Common.Shared.Settings.Led;

namespace CyvaVan.Core.ViewModels.Sensors
{
  public class RevenantLedStripSensorViewModel : LedStripSensorViewModelBase
  {
    public RevenantLedStripSensorViewModel(ProDeviceSensorID sensorId, DeviceViewModelBase parentDevice, string sensorName, IAppCommonServices appServices)
      : base(parentDevice, sensorName, appServices, (int)sensorId.LedIndex, -1)
    {
      UpdateValue();
      ResetDialogData();
    }

    #region Overrides of LedStripSensorViewModelBase

    /// <summary>
    /// Supplies Revenant-specific default general settings for this instance and strip index.
    /// </summary>
    protected override LedStripGeneralSettings GetDefaultGeneralSettings()
    {
      return LedStripGeneralSettings.CreateRevenantDefault(InstanceKey, Index);
    }

    #endregion
  }
}
