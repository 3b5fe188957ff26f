/*
 * Builds DRAM timing view models keyed only by the timing type. CommunicationGetId reads the type
 * from the path token with DramTimingsPathTokenParser, and GetIdFunc reads it back from the view
 * model's TimingsType, so each timing type maps to a single view model. CreateSensor constructs
 * the view model directly rather than through the factory, and GetValue decodes every payload as a
 * float.
 */
using System.Collections.Generic;

using CyvaVan.Common.DevicesDefinitions.Dram;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Dram;
using CyvaVan.Common.Shared.DevicesData;

using CyvaVan.Core.Services;

namespace CyvaVan.Core.ViewModels.Sensors.Factories
{
    /// <summary>
    /// Holds a single enum, so equality and hashing depend on the timing type alone; two readings
    /// of the same type always produce equal keys.
    /// </summary>
    public struct DramTimingsSensorId
    {
        #region Constructors

        public DramTimingsSensorId(DevicePathToken path)
        {
            SensorType = DramPathTokenParser.Instance.GetEnumValue<DramTimingsType>(path);
        }

        public DramTimingsSensorId(DramTimingsType sensorType)
        {
            SensorType = sensorType;
        }

        #endregion Constructors

        #region Properties

        public DramTimingsType SensorType { get; set; }

        #endregion Properties
    }

    public class DramTimingsSensorCollectionComponent : ISensorCollectionComponent<DramTimingsSensorId>
    {
        #region Fields

        private readonly SensorViewModelFactory factory;
        private readonly IAppCommonServices services;

        private Dictionary<DramTimingsSensorId, ISensorViewModel> sensors;
        #endregion Fields

        #region Constructors

        public DramTimingsSensorCollectionComponent(IAppCommonServices appsServices, SensorViewModelFactory sensorFactory)
        {
            services = appsServices;
            factory = sensorFactory;
        }

        #endregion Constructors

        #region Methods

        public DramTimingsSensorId GetIdFunc(ISensorViewModel sensor)
        {
            var type = GetDramTimingsSensorType(sensor);

            string name = sensor.InstanceKey.OriginalName;

            return new DramTimingsSensorId(type);
        }

        public DramTimingsSensorId CommunicationGetId(DeviceCommunicationData data)
        {
            var timingsType = DramTimingsPathTokenParser.Instance.GetEnumValue<DramTimingsType>(data.DevicePathToken);

            return new DramTimingsSensorId(timingsType);
        }

        /// <summary>
        /// No dictionary lookup is made here, so unlike the name-based components this one needs no
        /// cached sensors before creating one.
        /// </summary>
        public ISensorViewModel CreateSensor(DeviceCommunicationData data, DeviceWithCollectionViewModelBase device)
        {
            var timingsType = DramTimingsPathTokenParser.Instance.GetEnumValue<DramTimingsType>(data.DevicePathToken);

            var sensor = new DramTimingsSensorViewModel(device, services, timingsType);
            return sensor;
        }

        public double GetValue(DeviceCommunicationData data, ISensorViewModel sensor)
        {
            return ByteDataDeserializer.ConvertFloatFromBytes(data.Data);
        }

        public void CacheExistingSensors(Dictionary<DramTimingsSensorId, ISensorViewModel> existingSensors) => sensors = existingSensors;

        /// <summary>
        /// Requires the view model to be a DramTimingsSensorViewModel: the as cast yields null for
        /// any other class, and reading TimingsType on null then throws.
        /// </summary>
        private DramTimingsType GetDramTimingsSensorType(ISensorViewModel viewModel)
        {
            return (viewModel as DramTimingsSensorViewModel).TimingsType;
        }

        #endregion Methods
    }
}
