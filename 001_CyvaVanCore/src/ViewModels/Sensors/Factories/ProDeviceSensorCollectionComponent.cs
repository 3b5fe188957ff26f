/*
 * Matches pro device sensor data to view models by a ProDeviceSensorID built from four enum values
 * read from the path token: the sensor type plus fan, temperature and voltage indices. GetIdFunc
 * reads the key back through IProDeviceSensor. CreateSensor passes the same key to the factory,
 * then registers fan view models with ProDeviceMediator. GetValue picks the decoding from the
 * sensor type in the path token.
 */
using System.Collections.Generic;

using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;

using CyvaVan.Core.ViewModels.BarbudaAntigua.Barbuda;
using CyvaVan.Core.ViewModels.ProDevices;
using CyvaVan.Core.ViewModels.Sensors.Fans;
using CyvaVan.Core.ViewModels.Sensors.Mediators;

namespace CyvaVan.Core.ViewModels.Sensors.Factories
{
    public class ProDeviceSensorCollectionComponent : ISensorCollectionComponent<ProDeviceSensorID>
    {
        #region Fields

        private readonly SensorViewModelFactory factory;
        private Dictionary<ProDeviceSensorID, ISensorViewModel> sensors;

        #endregion Fields

        #region Constructors

        public ProDeviceSensorCollectionComponent(SensorViewModelFactory sensorFactory)
        {
            factory = sensorFactory;
        }

        #endregion Constructors

        #region Methods

        public ProDeviceSensorID GetIdFunc(ISensorViewModel sensor)
        {
            // Requires every sensor in the collection to implement IProDeviceSensor; the cast
            // throws for any other view model.
            return ((IProDeviceSensor)sensor).SensorId;
        }

        public ProDeviceSensorID CommunicationGetId(DeviceCommunicationData data)
        {
            return new ProDeviceSensorID(ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceSensorType>(data.DevicePathToken),
                ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceFanIndexType>(data.DevicePathToken),
                ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceTempIndexType>(data.DevicePathToken),
                ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceVoltageIndexType>(data.DevicePathToken));
        }

        public ISensorViewModel CreateSensor(DeviceCommunicationData data, DeviceWithCollectionViewModelBase device)
        {
            var sensor = factory.CreateProDeviceSensorViewModel(device, CommunicationGetId(data));
            // Only fan view models are registered, and the device is cast to
            // ProDeviceDeviceViewModel, so a fan sensor requires that device class.
            if (sensor is ProDeviceFanSensorViewModel fan)
                ProDeviceMediator.RegisterFan((ProDeviceDeviceViewModel)device, fan);
            return sensor;
        }

        public double GetValue(DeviceCommunicationData data, ISensorViewModel sensor)
        {
            var currentSensorType = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceSensorType>(data.DevicePathToken);

            // Fan speed is read as an unsigned 16-bit integer, so it ranges from 0 to 65535; every
            // other sensor type is read as a double.
            switch (currentSensorType)
            {
                case ProDeviceSensorType.FanSpeed:
                    return ByteDataDeserializer.ConvertUInt16FromBytes(data.Data);

                default:
                    return ByteDataDeserializer.ConvertDoubleFromBytes(data.Data);
            }
        }

        public void CacheExistingSensors(Dictionary<ProDeviceSensorID, ISensorViewModel> existingSensors) => sensors = existingSensors;

        #endregion Methods
    }
}
