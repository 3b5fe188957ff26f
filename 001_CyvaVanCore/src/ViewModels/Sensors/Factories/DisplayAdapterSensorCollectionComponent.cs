/*
 * Matches display adapter sensor data to view models by a key of sensor type and reported name,
 * with no device type in it. CommunicationGetId decodes the name from the payload and the sensor
 * type from the path token. GetIdFunc rebuilds the same key from a view model's sensor type and
 * InstanceKey.OriginalName. CreateSensor reads the cached dictionary, so CacheExistingSensors must
 * run first; values are decoded as floats.
 */
using System;
using System.Collections.Generic;

using CyvaVan.Common.DevicesDefinitions.CpuId;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.CpuId;
using CyvaVan.Common.Shared.DevicesData;

using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors.Factories.Helpers;

namespace CyvaVan.Core.ViewModels.Sensors.Factories
{
    /// <summary>
    /// Default struct equality compares SensorType and Name, so two adapters reporting the same
    /// name under the same sensor type share one key.
    /// </summary>
    public struct DisplayAdapterSensorId
    {
        #region Constructors

        public DisplayAdapterSensorId(DevicePathToken path, string name)
        {
            SensorType = CpuIdDevicePathTokenParser.Instance.GetEnumValue<CpuIdDeviceSensorType>(path);
            Name = name;
        }

        public DisplayAdapterSensorId(CpuIdDeviceSensorType sensorType, string name)
        {
            SensorType = sensorType;
            Name = name;
        }

        #endregion Constructors

        #region Properties

        public CpuIdDeviceSensorType SensorType { get; set; }

        /// <summary>
        /// Since firmware does not report individual sensors the only way to separate different sensors with same type is to rely on the names that are received.
        /// To minimize wrongly created sensors for Display adapters Name should be unique only inside given sensor type.
        /// </summary>
        public string Name { get; set; }

        #endregion Properties
    }

    public class DisplayAdapterSensorCollectionComponent : ISensorCollectionComponent<DisplayAdapterSensorId>
    {
        #region Fields

        private readonly SensorViewModelFactory factory;
        private readonly IAppCommonServices services;

        private Dictionary<DisplayAdapterSensorId, ISensorViewModel> sensors;
        #endregion Fields

        #region Constructors

        public DisplayAdapterSensorCollectionComponent(IAppCommonServices appsServices, SensorViewModelFactory sensorFactory)
        {
            services = appsServices;
            factory = sensorFactory;
        }

        #endregion Constructors

        #region Methods

        public DisplayAdapterSensorId GetIdFunc(ISensorViewModel sensor)
        {
            var type = CpuIdDeviceHelper.GetCpuIdSensorType(sensor);

            var name = sensor.InstanceKey.OriginalName;

            return new DisplayAdapterSensorId(type, name);
        }

        public DisplayAdapterSensorId CommunicationGetId(DeviceCommunicationData data)
        {
            string name = ByteDataDeserializer.ConvertNameFromBytes<float>(data.Data);
            return new DisplayAdapterSensorId(data.DevicePathToken, name);
        }

        public ISensorViewModel CreateSensor(DeviceCommunicationData data, DeviceWithCollectionViewModelBase device)
        {
            string name = ByteDataDeserializer.ConvertNameFromBytes<float>(data.Data);
            var id = new DisplayAdapterSensorId(data.DevicePathToken, name);

            var cpuIdSensorType = CpuIdDevicePathTokenParser.Instance.GetEnumValue<CpuIdDeviceSensorType>(data.DevicePathToken);

            // The count of already cached sensors is passed to the factory, so with three sensors
            // cached the new one receives 3; the number depends on how many sensors exist in
            // total, not on their types.
            var sensor = factory.CreateDisplayAdapterSensorViewModel(device, cpuIdSensorType, name, sensors.Count);

            // The key builder re-reads the sensor type from the path token for each candidate
            // name, and the filter limits the comparison to existing sensors of this sensor type.
            CpuIdDeviceHelper.FixNameIndex(sensors, n => new DisplayAdapterSensorId(data.DevicePathToken, n), s => CpuIdDeviceHelper.GetCpuIdSensorType(s) == cpuIdSensorType, sensor);
            return sensor;
        }

        public double GetValue(DeviceCommunicationData data, ISensorViewModel sensor)
        {
            return ByteDataDeserializer.ConvertFloatFromBytes(data.Data);
        }

        public void CacheExistingSensors(Dictionary<DisplayAdapterSensorId, ISensorViewModel> existingSensors) => sensors = existingSensors;

        #endregion Methods
    }
}
