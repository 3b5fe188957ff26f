/*
 * A voltage sensor view model that hands its arguments to the base voltage sensor and joins the
 * shared sensor pool only when asked.
 */
using CyvaVan.Core.Services;

namespace CyvaVan.Core.ViewModels.Sensors
{
    public class PsuVoltageSensorViewModel : VoltageSensorViewModel
    {
        public PsuVoltageSensorViewModel(DeviceViewModelBase parent, IAppCommonServices appCommonServices, string sensorName, bool registerPool, int orderNumber = -1)
            : base(parent, appCommonServices, sensorName, orderNumber)
        {
            // registerPool is not passed to the base constructor; it only decides whether
            // RegisterInPool runs.
            if (registerPool)
            {
                RegisterInPool();
            }
        }
    }
}
