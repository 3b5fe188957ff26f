namespace CyvaVan.Core.ViewModels.Sensors
{
    using CyvaVan.Core.Services;
    using CyvaVan.Core.ViewModels.Coolit;
    using CyvaVan.Core.ViewModels.Sensors.Factories;

    /// <summary>
    /// Temperature sensor keyed by a CoolitSensorID. Setting registerInPool to false lets a caller
    /// keep the instance out of the shared sensor pool.
    /// </summary>
    public class CoolitTemperatureSensorViewModel : TempWithIdSensorViewModel<CoolitSensorID>, ICoolitSensor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CoolitTemperatureSensorViewModel"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="parent">The parent of this object</param>
        /// <param name="sensorName">Name of the sensor.</param>
        /// <param name="appCommonServices">The application common services.</param>
        /// <param name="orderNumber">The order number.</param>
        /// <param name="registerInPool">If set to <c>true</c> [register in pool].</param>
        public CoolitTemperatureSensorViewModel(CoolitSensorID id, DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices, int orderNumber, bool registerInPool = true)
            : base(id, parent, sensorName, appCommonServices, orderNumber, registerInPool)
        {
        }
    }
}
