using CyvaVan.Core.Services;

namespace CyvaVan.Core.ViewModels.Sensors
{
    /// <summary>
    /// Base class for tiles representing temperature (<c>Celsius|Fahrenheit</c>) measurements and having sensor ID.
    /// </summary>
    public abstract class TempWithIdSensorViewModel<T> : TemperatureSensorViewModel
        where T : struct
    {
        /// <summary>
        /// Creates valid instance of <see cref="TempWithIdSensorViewModel{T}"/>.
        /// </summary>
        /// <param name="sensorId">Sensor ID</param>
        /// <param name="parent">ViewModel of device that the new sensor belongs to. Can be <c>null</c>.</param>
        /// <param name="orderNumber">If sensors should be sorted then their order number should be provided accordingly</param>
        protected TempWithIdSensorViewModel(T sensorId,
            DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices, int orderNumber = 0, bool registerInPool = true)
            : base(parent, sensorName, appCommonServices, orderNumber, registerInPool)
        {
            // The ID is set after the base constructor, which may already have registered the
            // sensor in the pool.
            SensorId = sensorId;
        }

        /// <summary>
        /// Returns sensor ID
        /// </summary>
        public T SensorId { get; private set; }
    }
}
