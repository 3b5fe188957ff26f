/*
 * Power-measuring sensor that hands the power unit key to the base. Name, pool registration and
 * order number must all be supplied, and it joins the pool only when registerInPool is true.
 */
using CyvaVan.Core.Services;

namespace CyvaVan.Core.ViewModels.Sensors
{
    public class PowerSensorViewModel : FloatValueSensorViewModelBase
    {
        public PowerSensorViewModel(
            DeviceViewModelBase parent,
            IAppCommonServices appCommonServices,
            string name,
            bool registerInPool,
            int sensorOrderNumber)
            : base(parent, "MeasurementUnit.Power", name, appCommonServices, sensorOrderNumber)
        {
            if (registerInPool)
            {
                this.RegisterInPool();
            }
        }
    }
}
