using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Interfaces;
using System;

namespace CyvaVan.Core.ViewModels.Sensors
{
    /// <summary>
    /// Represents Voltage Sensor view model - base class.
    /// </summary>
    public abstract class VoltageSensorViewModel : FloatValueSensorViewModelBase, IShortNamed
    {
        /// <summary>
        /// Starts as the sensor name; callers may set a shorter label.
        /// </summary>
        private String shortName;

        /// <summary>
        /// Create instance of <see cref="VoltageSensorViewModel"/>
        /// </summary>
        /// <param name="parent">Parent Device.</param>
        /// <param name="sensorName">Name of the sensor</param>
        public VoltageSensorViewModel(DeviceViewModelBase parent, IAppCommonServices appCommonServices, String sensorName, Int32 orderNumber = -1)
            : base(parent, "MeasurementUnit.Voltage", sensorName, appCommonServices, orderNumber)
        {
            shortName = sensorName;
        }

        /// <summary>
        /// Get short name of view model to improve display on small space.
        /// </summary>
        public String ShortName
        {
            get
            {
                return shortName;
            }
            set
            {
                Set(ref shortName, value);
            }
        }
    }
}
