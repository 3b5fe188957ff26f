/*
 * Temperature sensor tile that carries an AsetekProSensorID; all of its behaviour comes from
 * TempWithIdSensorViewModel.
 */
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.Sensors
{
    public class AsetekProTempSensorViewModel : TempWithIdSensorViewModel<AsetekProSensorID>, IAsetekProSensor
    {
        public AsetekProTempSensorViewModel(AsetekProSensorID sensorId, DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices, int orderNumber = 0)
             : base(sensorId, parent, sensorName, appCommonServices, orderNumber)
        {
        }
    }
}
