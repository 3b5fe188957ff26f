/*
 * Fan PWM sensor whose float value is shown in percent, identified by its parent device and name.
 * The constructor registers each new instance in the pool right after base setup.
 */
using CyvaVan.Common.DevicesDefinitions.CpuId;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.Services;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.Sensors.Fans;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.Sensors
{
    public class FanPwmSensorViewModel : FloatValueSensorViewModelBase
    {
        public FanPwmSensorViewModel(DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices) : 
            base(parent, "MeasurementUnit.Percent", sensorName, appCommonServices)
        {
            RegisterInPool();
        }
    }
}
