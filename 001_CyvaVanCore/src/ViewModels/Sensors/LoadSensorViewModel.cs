/*
 * Percent-valued load sensor that always registers itself in the shared sensor pool and gives the
 * base no order number.
 */
using CyvaVan.Core.Services;

namespace CyvaVan.Core.ViewModels.Sensors
{
    public class LoadSensorViewModel : FloatValueSensorViewModelBase
    {
        public LoadSensorViewModel(DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices)
            : base(parent, "MeasurementUnit.Percent", sensorName, appCommonServices)
        {
            this.RegisterInPool();
        }
    }
}
