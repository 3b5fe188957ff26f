/*
 * An LED strip sensor view model indexed by the sensor id's LED index; construction loads its
 * current value, then resets dialog data to match.
 */
namespace CyvaVan.Core.ViewModels.Sensors
{
    using CyvaVan.Core.Services;

    public class BarbudaLedStripSensorViewModel : LedStripSensorViewModelBase
    {
        public BarbudaLedStripSensorViewModel(Factories.ProDeviceSensorID sensorId, DeviceViewModelBase parentDevice, string sensorName, IAppCommonServices appServices)
            : base(parentDevice, sensorName, appServices, (int)sensorId.LedIndex, -1)
        {
            this.UpdateValue();
            this.ResetDialogData();
        }
    }
}
