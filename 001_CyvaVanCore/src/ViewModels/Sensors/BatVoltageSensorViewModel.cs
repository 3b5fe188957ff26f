using CyvaVan.Core.Services;
using System;

namespace CyvaVan.Core.ViewModels.Sensors
{
    /// <summary>
    /// Represents BAT voltage Sensor view model.
    /// </summary>
    internal class BatVoltageSensorViewModel : VoltageSensorViewModel
    {
        /// <summary>
        /// Create instance of <see cref="BatVoltageSensorViewModel"/>
        /// </summary>
        /// <param name="parent">Parent Device.</param>
        /// <param name="sensorName">Name of the sensor</param>
        public BatVoltageSensorViewModel(DeviceViewModelBase parent, IAppCommonServices appCommonServices, String sensorName, Int32 orderNumber = -1)
            : base(parent, appCommonServices, sensorName, orderNumber)
        {
            // Registers in the sensor pool right after construction so the sensor can be found
            // there.
            RegisterInPool();
        }
    }
}
