namespace CyvaVan.Core.ViewModels.Sensors
{
    using CyvaVan.Core.Services;
    using CyvaVan.Core.ViewModels.Coolit;
    using CyvaVan.Core.ViewModels.Sensors.Factories;

    /// <summary>
    /// Coolit sensor that can switch between temperature and current. Its order number defaults to
    /// 0 rather than the base class's -1.
    /// </summary>
    public class CoolitTempOrCurrentSensorViewModel : TempOrCurrentSensorViewModel<CoolitSensorID>, ICoolitSensor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CoolitTempOrCurrentSensorViewModel"/> class.
        /// </summary>
        /// <param name="sensorId">The sensor id.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="sensorName">Name of the sensor.</param>
        /// <param name="appCommonServices">The application common services.</param>
        /// <param name="orderNumber">The order number.</param>
        public CoolitTempOrCurrentSensorViewModel(
            CoolitSensorID sensorId, DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices, int orderNumber = 0)
            : base(sensorId, parent, sensorName, appCommonServices, orderNumber)
        {
        }
    }
}
