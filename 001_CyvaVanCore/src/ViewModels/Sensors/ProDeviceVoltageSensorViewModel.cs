namespace CyvaVan.Core.ViewModels.Sensors
{
    using CyvaVan.Core.Services;
    using CyvaVan.Core.ViewModels.BarbudaAntigua.Barbuda;
    using CyvaVan.Core.ViewModels.Sensors.Factories;

    /// <summary>
    /// Voltage sensor that registers itself in the sensor pool as it is constructed.
    /// </summary>
    public class ProDeviceVoltageSensorViewModel : VoltageSensorViewModel, IProDeviceSensor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProDeviceVoltageSensorViewModel"/> class.
        /// </summary>
        /// <param name="sensorId">The sensor id.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="sensorName">Name of the sensor.</param>
        /// <param name="appCommonServices">The application common services.</param>
        /// <param name="orderNumber">The order number.</param>
        public ProDeviceVoltageSensorViewModel(ProDeviceSensorID sensorId, DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices, int orderNumber = -1)
            : base(parent, appCommonServices, sensorName, orderNumber)
        {
            this.SensorId = sensorId;
            this.RegisterInPool();
        }

        public ProDeviceSensorID SensorId { get; private set; }

        public override int CompareTo(ISensorViewModel other)
        {
            var proSensorViewModel = other as ProDeviceVoltageSensorViewModel;
            // Sensors on the same device are ordered by voltage index. Any other comparison falls
            // back to the base ordering.
            if (proSensorViewModel != null && proSensorViewModel.ParentDevice == this.ParentDevice)
            {
                return this.SensorId.VoltageIndex.CompareTo(proSensorViewModel.SensorId.VoltageIndex);
            }

            return base.CompareTo(other);
        }
    }
}
