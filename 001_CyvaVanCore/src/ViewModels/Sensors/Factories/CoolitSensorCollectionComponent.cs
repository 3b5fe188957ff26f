/*
 * Maps Coolit sensor traffic onto sensor view models. CoolitSensorID is the key.
 * CommunicationGetId builds it from the two enum values the path token parser reads, and GetIdFunc
 * reads it back from a view model through ICoolitSensor, so both sides produce keys of the same
 * form. CreateSensor passes that key to the factory and registers the new view model with
 * CoolitMediatorHelper. GetValue decodes the payload as an integer for fan speed sensors and as a
 * double for everything else.
 */
using System.Collections.Generic;

using CyvaVan.Common.DevicesDefinitions.Coolit;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Coolit;
using CyvaVan.Common.Shared.DevicesData;

using CyvaVan.Core.ViewModels.Coolit;
using CyvaVan.Core.ViewModels.Sensors.Fans;
using CyvaVan.Core.ViewModels.Sensors.Mediators;

namespace CyvaVan.Core.ViewModels.Sensors.Factories
{
    /// <summary>
    /// Used as a dictionary key; default struct equality compares both properties, so two IDs match
    /// only when type and address are both equal.
    /// </summary>
    public struct CoolitSensorID
    {
        #region Constructors

        public CoolitSensorID(CoolitSensorType type, CoolitSensorAddress index)
        {
            PortIndex = index;
            Type = type;
        }

        #endregion Constructors

        #region Properties

        public CoolitSensorType Type { get; set; }
        public CoolitSensorAddress PortIndex { get; set; }

        #endregion Properties
    }

    public class CoolitSensorCollectionComponent : ISensorCollectionComponent<CoolitSensorID>
    {
        #region Fields

        private readonly SensorViewModelFactory factory;
        private Dictionary<CoolitSensorID, ISensorViewModel> sensors;

        #endregion Fields

        #region Constructors

        public CoolitSensorCollectionComponent(SensorViewModelFactory sensorFactory)
        {
            factory = sensorFactory;
        }

        #endregion Constructors

        #region Methods

        public CoolitSensorID GetIdFunc(ISensorViewModel sensor)
        {
            // Requires every sensor in this collection to implement ICoolitSensor; the cast throws
            // for any other view model.
            return ((ICoolitSensor)sensor).SensorId;
        }

        public CoolitSensorID CommunicationGetId(DeviceCommunicationData data)
        {
            var deviceId = CoolitPathTokenParser.Instance.GetEnumValue<CoolitSensorType>(data.DevicePathToken);
            var sensorType = CoolitPathTokenParser.Instance.GetEnumValue<CoolitSensorAddress>(data.DevicePathToken);

            return new CoolitSensorID(deviceId, sensorType);
        }

        public ISensorViewModel CreateSensor(DeviceCommunicationData data, DeviceWithCollectionViewModelBase device)
        {
            var sensor = factory.CreateCoolitSensorViewModel(device, CommunicationGetId(data));
            CoolitMediatorHelper.RegisterSensor(sensor);
            return sensor;
        }

        public double GetValue(DeviceCommunicationData data, ISensorViewModel sensor)
        {
            if (sensor is FanSpeedSensorViewModel)
                return ByteDataDeserializer.ConvertIntFromBytes(data.Data);

            return ByteDataDeserializer.ConvertDoubleFromBytes(data.Data);
        }

        public void CacheExistingSensors(Dictionary<CoolitSensorID, ISensorViewModel> existingSensors) => sensors = existingSensors;

        #endregion Methods
    }
}
