/*
 * LED strip sensor whose strip index comes from the LedIndex of a ProDeviceSensorID; the
 * constructor then calls UpdateValue and ResetDialogData in that order.
 */
using CyvaVan.Core.Services;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.Sensors
{
    public class SurturLedStripSensorViewModel : LedStripSensorViewModelBase
    {
        public SurturLedStripSensorViewModel(ProDeviceSensorID sensorId, DeviceViewModelBase parentDevice, string sensorName, IAppCommonServices appServices) 
            : base(parentDevice, sensorName, appServices, (int)sensorId.LedIndex, -1)
        {
            UpdateValue();
            ResetDialogData();
        }
    }
}
