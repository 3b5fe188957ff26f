/*
 * Shows a floating-point sensor value in percent, using the base float sensor with the percent
 * measurement unit.
 */
using CyvaVan.Core.Utils;
using CyvaVan.Core.Services;

namespace CyvaVan.Core.ViewModels.Sensors
{
    public class EfficiencySensorViewModel : FloatValueSensorViewModelBase
    {
        public EfficiencySensorViewModel(DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices)
            : base(parent, "MeasurementUnit.Percent", sensorName, appCommonServices)
        {
        }
    }
}
