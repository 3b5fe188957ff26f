namespace CyvaVan.Core.ViewModels.Sensors
{
    using CyvaVan.Core.Services;
    using CyvaVan.Core.ViewModels.BarbudaAntigua.Barbuda;
    using CyvaVan.Core.ViewModels.Sensors.Factories;

    /// <summary>
    /// Temperature sensor keyed by a ProDeviceSensorID. It adds nothing beyond the marker
    /// interface, and its order number defaults to 0 rather than -1.
    /// </summary>
    public class ProDeviceTempSensorViewModel : TempWithIdSensorViewModel<ProDeviceSensorID>, IProDeviceSensor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProDeviceTempSensorViewModel"/> class.
        /// </summary>
        /// <param name="sensorId">The sensor id.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="sensorName">Name of the sensor.</param>
        /// <param name="appCommonServices">The application common services.</param>
        /// <param name="orderNumber">The order number.</param>
        public ProDeviceTempSensorViewModel(ProDeviceSensorID sensorId, DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices, int orderNumber = 0)
            : base(sensorId, parent, sensorName, appCommonServices, orderNumber)
        {
        }
    }
}
