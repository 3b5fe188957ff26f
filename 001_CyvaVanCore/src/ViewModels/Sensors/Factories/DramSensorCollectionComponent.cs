/*
 * Matches DRAM sensor data to view models by a key of sensor type and reported name.
 * CommunicationGetId decodes the name from the payload and the type from the path token. GetIdFunc
 * derives the type from the view model's class and takes the name from InstanceKey.OriginalName.
 * CreateSensor builds the view model through the factory and renumbers its Name from the size of
 * the dictionary stored by CacheExistingSensors, so that dictionary has to be cached first. All
 * values are decoded as floats.
 */
using System.Collections.Generic;

using CyvaVan.Common.DevicesDefinitions.Dram;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Dram;
using CyvaVan.Common.Shared.DevicesData;

using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors.Fans;

namespace CyvaVan.Core.ViewModels.Sensors.Factories
{
    /// <summary>
    /// Struct equality covers SensorType and Name, so the same name under two sensor types yields
    /// two distinct keys.
    /// </summary>
    public struct DramSensorId
    {
        #region Constructors

        public DramSensorId(DevicePathToken path, string name)
        {
            SensorType = DramPathTokenParser.Instance.GetEnumValue<DramSensorType>(path);
            Name = name;
        }

        public DramSensorId(DramSensorType sensorType, string name)
        {
            SensorType = sensorType;
            Name = name;
        }

        #endregion Constructors

        #region Properties

        public DramSensorType SensorType { get; set; }

        /// <summary>
        /// Since firmware does not report individual sensors the only way to separate different sensors with same type is to rely on the names that are received.
        /// To minimize wrongly created sensors for DRAM Name should be unique only inside given sensor type.
        /// </summary>
        public string Name { get; set; }

        #endregion Properties
    }

    public class DramSensorCollectionComponent : ISensorCollectionComponent<DramSensorId>
    {
        #region Fields

        private readonly SensorViewModelFactory factory;
        private readonly IAppCommonServices services;

        private Dictionary<DramSensorId, ISensorViewModel> sensors;
        #endregion Fields

        #region Constructors

        public DramSensorCollectionComponent(IAppCommonServices appsServices, SensorViewModelFactory sensorFactory)
        {
            services = appsServices;
            factory = sensorFactory;
        }

        #endregion Constructors

        #region Methods

        public DramSensorId GetIdFunc(ISensorViewModel sensor)
        {
            var type = GetDramSensorType(sensor);


            var name = sensor.InstanceKey.OriginalName;

            return new DramSensorId(type, name);
        }

        public DramSensorId CommunicationGetId(DeviceCommunicationData data)
        {
            string name = ByteDataDeserializer.ConvertNameFromBytes<float>(data.Data);
            return new DramSensorId(data.DevicePathToken, name);
        }

        public ISensorViewModel CreateSensor(DeviceCommunicationData data, DeviceWithCollectionViewModelBase device)
        {
            string name = ByteDataDeserializer.ConvertNameFromBytes<float>(data.Data);
            var id = new DramSensorId(data.DevicePathToken, name);

            var dramSensorType = DramPathTokenParser.Instance.GetEnumValue<DramSensorType>(data.DevicePathToken);

            var sensor = factory.CreateDramSensorViewModel(device, dramSensorType, name, sensors.Count);
            // If the factory's name ends in a "#digits_digits" suffix, that suffix is replaced by
            // a one-based position taken from the cache size. For example, with two sensors
            // cached, a name ending in "#1_3" ends in "#3" instead. Names without that suffix stay
            // as they are.
            sensor.Name = System.Text.RegularExpressions.Regex.Replace(sensor.Name, "#[0-9]+_[0-9]+$", "#" + (sensors.Count + 1).ToString());

            return sensor;
        }

        public double GetValue(DeviceCommunicationData data, ISensorViewModel sensor)
        {
            return ByteDataDeserializer.ConvertFloatFromBytes(data.Data);
        }

        public void CacheExistingSensors(Dictionary<DramSensorId, ISensorViewModel> existingSensors) => sensors = existingSensors;

        /// <summary>
        /// Checks the view model classes in order and returns the first match; a class outside the
        /// five listed maps to DramSensorType.None, so all such sensors share that type in their
        /// keys.
        /// </summary>
        private DramSensorType GetDramSensorType(ISensorViewModel viewModel)
        {
            if (viewModel is TemperatureSensorViewModel)
            {
                return DramSensorType.Temperature;
            }
            else if (viewModel is FanSpeedSensorViewModel)
            {
                return DramSensorType.Fan;
            }
            else if (viewModel is FanPwmSensorViewModel)
            {
                return DramSensorType.FanPwm;
            }
            else if (viewModel is VoltageSensorViewModel)
            {
                return DramSensorType.Voltage;
            }
            else if (viewModel is LoadSensorViewModel)
            {
                return DramSensorType.Load;
            }
            return DramSensorType.None;
        }

        #endregion Methods
    }
}
