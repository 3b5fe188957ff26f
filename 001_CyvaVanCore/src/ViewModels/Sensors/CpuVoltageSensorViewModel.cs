using CyvaVan.Core.Services;
using System;

namespace CyvaVan.Core.ViewModels.Sensors
{
    /// <summary>
    /// Represents CPU voltage Sensor view model.
    /// </summary>
    public class CpuVoltageSensorViewModel : VoltageSensorViewModel
    {
        /// <summary>
        /// Create instance of <see cref="CpuVoltageSensorViewModel"/>
        /// </summary>
        /// <param name="parent">Parent Device.</param>
        /// <param name="sensorName">Name of the sensor</param>
        public CpuVoltageSensorViewModel(DeviceViewModelBase parent, IAppCommonServices appCommonServices, String sensorName, Int32 orderNumber = -1)
            : base(parent, appCommonServices, sensorName, orderNumber)
        {
            // Registers in the sensor pool right after construction so the sensor can be found
            // there.
            RegisterInPool();
        }
    }
}
