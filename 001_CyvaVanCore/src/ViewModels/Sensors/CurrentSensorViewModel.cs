/*
 * Current-measuring sensor that hands the current unit key to the base class and joins the shared
 * sensor pool only when registerInPool is true; the order number defaults to -1.
 */
using CyvaVan.Core.Services;

namespace CyvaVan.Core.ViewModels.Sensors
{
    public class CurrentSensorViewModel : FloatValueSensorViewModelBase
    {
        public CurrentSensorViewModel(DeviceViewModelBase parent, IAppCommonServices appCommonServices, string name = "", bool registerInPool = false, int sensorOrderNumber = -1)
            : base(parent, "MeasurementUnit.Current", name, appCommonServices, sensorOrderNumber)
        {
            if (registerInPool)
            {
                this.RegisterInPool();
            }
        }
    }
}
