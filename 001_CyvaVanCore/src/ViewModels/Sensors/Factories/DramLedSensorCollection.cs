/*
 * Builds DIMM LED view models and keys them by the module index alone. CommunicationGetId takes
 * the index from the device info of the incoming data, while GetIdFunc reads SensorOrderNumber
 * from an existing view model, so the two must hold the same number for a sensor to be matched.
 * CreateSensor picks the view model class from the LED type in the path token, and GetValue
 * decodes the payload as a float.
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
    /// Only Index takes part in equality, so a keyed collection holds at most one LED sensor per
    /// index.
    /// </summary>
    public struct DramLedSensorId
    {
        #region Constructors

        public DramLedSensorId(int index)
        {
            Index = index;
        }

        #endregion Constructors

        #region Properties

        public int Index
        {
            get;
            private set;
        }

        #endregion Properties
    }

    public class DramLedSensorCollection : ISensorCollectionComponent<DramLedSensorId>
    {
        #region Fields

        private readonly SensorViewModelFactory factory;
        private readonly IAppCommonServices services;
        private Dictionary<DramLedSensorId, ISensorViewModel> sensors;

        #endregion Fields

        #region Constructors

        public DramLedSensorCollection(IAppCommonServices appsServices, SensorViewModelFactory sensorFactory)
        {
            services = appsServices;
            factory = sensorFactory;
        }

        #endregion Constructors

        #region Methods

        public DramLedSensorId GetIdFunc(ISensorViewModel sensor)
        {
            return new DramLedSensorId(sensor.SensorOrderNumber);
        }

        public DramLedSensorId CommunicationGetId(DeviceCommunicationData data)
        {
            int index = data.DeviceInfo.Index;
            return new DramLedSensorId(index);
        }

        public ISensorViewModel CreateSensor(DeviceCommunicationData data, DeviceWithCollectionViewModelBase device)
        {
            int index = data.DeviceInfo.Index;

            // Display names count from one: index 0 becomes "DIMM #1" and index 3 becomes "DIMM
            // #4".
            string name = $"DIMM #{index + 1}";

            var type = DramPathTokenParser.Instance.GetEnumValue<DramLedType>(data.DevicePathToken);
            switch (type)
            {
                case DramLedType.SingleColor:
                    return new DramLedColorSensorViewModel(device, name, index, services);

                case DramLedType.Rgb:
                case DramLedType.Vengeance4RGB:
                    return new DramLedRgbColorSensorViewModel(device, name, index, services);

                // The RGB Pro modules report their own LED family.
                case DramLedType.Falcata:
                case DramLedType.Kopis:
                    return new DramLedRgbProColorSensorViewModel(device, name, index, services);

                // LED types not listed yield null, so callers of CreateSensor must handle a
                // missing sensor for those modules.
                default:
                    return null;
            }

        }

        public double GetValue(DeviceCommunicationData data, ISensorViewModel sensor)
        {
            return ByteDataDeserializer.ConvertFloatFromBytes(data.Data);
        }

        public void CacheExistingSensors(Dictionary<DramLedSensorId, ISensorViewModel> existingSensors) => sensors = existingSensors;

        #endregion Methods
    }
}
