/*
 * Matches CPU ID sensor data to view models by a key of device type, sensor type and reported
 * name. CommunicationGetId decodes the name from the payload and reads both enums from the path
 * token. GetIdFunc rebuilds the same key from an existing view model: the sensor type comes from
 * CpuIdDeviceHelper, the device type from the parent device's class and the name from
 * InstanceKey.OriginalName. CreateSensor builds a view model through the factory and hands it to
 * CpuIdDeviceHelper.FixNameIndex with the dictionary stored by CacheExistingSensors, so that
 * dictionary must be cached before the first CreateSensor call. Values are always decoded as
 * floats.
 */
using System.Collections.Generic;

using CyvaVan.Common.DevicesDefinitions.CpuId;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.CpuId;
using CyvaVan.Common.Shared.DevicesData;

using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.CpuId;
using CyvaVan.Core.ViewModels.Sensors.Factories.Helpers;

namespace CyvaVan.Core.ViewModels.Sensors.Factories
{
    public struct CpuIdSensorID
    {
        #region Constructors

        /// <summary>
        /// Reads both enum values from the same path token, so one token fixes the device type and
        /// the sensor type together.
        /// </summary>
        public CpuIdSensorID(DevicePathToken path, string name)
        {
            SensorType = CpuIdDevicePathTokenParser.Instance.GetEnumValue<CpuIdDeviceSensorType>(path);
            DeviceType = CpuIdDevicePathTokenParser.Instance.GetEnumValue<CpuIdDeviceType>(path);
            Name = name;
        }

        public CpuIdSensorID(CpuIdDeviceType deviceType, CpuIdDeviceSensorType sensorType, string name)
        {
            SensorType = sensorType;
            DeviceType = deviceType;
            Name = name;
        }

        #endregion Constructors

        #region Properties

        public CpuIdDeviceSensorType SensorType { get; set; }
        public CpuIdDeviceType DeviceType { get; set; }

        /// <summary>
        /// Since firmware does not report individual sensors the only way to separate different sensors with same type is to rely on the names that are received.
        /// To minimize wrongly created sensors for CPU ID Name should be unique only inside given sensor type.
        /// </summary>
        public string Name { get; set; }

        #endregion Properties
    }

    public class CpuIDCollectionComponent : ISensorCollectionComponent<CpuIdSensorID>
    {
        #region Fields

        private readonly SensorViewModelFactory factory;
        private readonly IAppCommonServices services;
        private Dictionary<CpuIdSensorID, ISensorViewModel> sensors;

        #endregion Fields

        #region Constructors

        public CpuIDCollectionComponent(IAppCommonServices appsServices, SensorViewModelFactory sensorFactory)
        {
            services = appsServices;
            factory = sensorFactory;
        }

        #endregion Constructors

        #region Methods

        public CpuIdSensorID GetIdFunc(ISensorViewModel sensor)
        {
            var type = CpuIdDeviceHelper.GetCpuIdSensorType(sensor);

            var deviceType = GetCpuIdDeviceType(sensor.ParentDevice);

            var name = sensor.InstanceKey.OriginalName;

            return new CpuIdSensorID(deviceType, type, name);
        }

        public CpuIdSensorID CommunicationGetId(DeviceCommunicationData data)
        {
            string name = ByteDataDeserializer.ConvertNameFromBytes<float>(data.Data);
            return new CpuIdSensorID(data.DevicePathToken, name);
        }

        public ISensorViewModel CreateSensor(DeviceCommunicationData data, DeviceWithCollectionViewModelBase device)
        {
            string name = ByteDataDeserializer.ConvertNameFromBytes<float>(data.Data);

            var id = new CpuIdSensorID(data.DevicePathToken, name);

            var cpuIdSensorType = CpuIdDevicePathTokenParser.Instance.GetEnumValue<CpuIdDeviceSensorType>(data.DevicePathToken);
            var cpuIdDeviceType = CpuIdDevicePathTokenParser.Instance.GetEnumValue<CpuIdDeviceType>(data.DevicePathToken);

            var sensor = factory.CreateCpuIdSensorViewModel(device, cpuIdSensorType, id.Name);

            // FixNameIndex receives the cached sensors, a function that turns a candidate name
            // into a key with this device and sensor type, and a filter that keeps only existing
            // sensors of the same sensor type, so names are compared within one sensor type as the
            // Name summary requires.
            CpuIdDeviceHelper.FixNameIndex(sensors, n => new CpuIdSensorID(cpuIdDeviceType, cpuIdSensorType, n), s => CpuIdDeviceHelper.GetCpuIdSensorType(s) == cpuIdSensorType, sensor);
            return sensor;
        }

        public double GetValue(DeviceCommunicationData data, ISensorViewModel sensor)
        {
            return ByteDataDeserializer.ConvertFloatFromBytes(data.Data);
        }

        public void CacheExistingSensors(Dictionary<CpuIdSensorID, ISensorViewModel> existingSensors) => sensors = existingSensors;

        /// <summary>
        /// Maps the parent device's view model class to the enum by checking classes in order; an
        /// unmatched class falls back to the enum's zero value, which then becomes part of the key
        /// built by GetIdFunc.
        /// </summary>
        private CpuIdDeviceType GetCpuIdDeviceType(DeviceViewModelBase device)
        {
            if (device is ProcessorViewModel)
            {
                return CpuIdDeviceType.Processor;
            }
            if (device is MainBoardViewModel)
            {
                return CpuIdDeviceType.MainBoard;
            }
            if (device is DriveViewModel)
            {
                return CpuIdDeviceType.Drive;
            }
            if (device is MemoryModuleViewModel)
            {
                return CpuIdDeviceType.MemoryModule;
            }
            return 0;
        }

        #endregion Methods
    }
}
