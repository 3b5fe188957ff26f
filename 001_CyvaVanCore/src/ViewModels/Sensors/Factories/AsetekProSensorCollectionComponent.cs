/*
 * Adapts Asetek Pro cooler communication data to sensor view models. It derives a sensor id from
 * each message's path token and creates sensors through the shared factory. It also wires each
 * sensor to the cooler device and decodes raw payload bytes into numbers. Fan, pump and LED
 * sensors push their state to the device once when created and again on every change.
 */
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.AsetekCooler;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Core.ViewModels.Sensors.Fans;
using System;
using System.Collections.Generic;

namespace CyvaVan.Core.ViewModels.Sensors.Factories
{
    public class AsetekProSensorCollectionComponent : ISensorCollectionComponent<AsetekProSensorID>
    {
        private readonly SensorViewModelFactory factory;

        private Dictionary<AsetekProSensorID, ISensorViewModel> sensors;

        public AsetekProSensorCollectionComponent(SensorViewModelFactory sensorFactory)
        {
            this.factory = sensorFactory;
        }

        public void CacheExistingSensors(Dictionary<AsetekProSensorID, ISensorViewModel> existingSensors)
        {
            this.sensors = existingSensors;
        }

        public AsetekProSensorID CommunicationGetId(DeviceCommunicationData data)
        {
            var sensorType = AsetekCoolerProPathTokenParser.Instance.GetEnumValue<AsetekCoolerProSensorType>(data.DevicePathToken);
            // Only fan readings carry a fan number. Pump, temperature and LED ids use index 0, so
            // each of those types maps to a single id.
            if (sensorType == AsetekCoolerProSensorType.FanRpm)
            {
                var fanNumber = AsetekCoolerProPathTokenParser.Instance.GetEnumValue<AsetekCoolerProFanNumber>(data.DevicePathToken);
                return new AsetekProSensorID(sensorType, (byte)fanNumber);
            }
            return new AsetekProSensorID(sensorType, 0);
        }

        public ISensorViewModel CreateSensor(DeviceCommunicationData data, DeviceWithCollectionViewModelBase device)
        {
            var sensor = this.factory.CreateAsetekProSensorViewModel(device, this.CommunicationGetId(data));
            // Picks the device update method that matches the sensor kind. Sensors of any other
            // kind get no action.
            Action<object> action = null;
            if (sensor is AsetekProFanSensorViewModel fanSensor)
            {
                // The device is cast to AsetekCoolerProViewModel inside the lambda, each time the
                // action runs.
                action = arg => (device as AsetekCoolerProViewModel).UpdateFanState(sensor as AsetekProFanSensorViewModel);
            }
            else if (sensor is AsetekProPumpSensorViewModel pumpSensor)
            {
                action = arg => (device as AsetekCoolerProViewModel).UpdatePumpState(sensor as AsetekProPumpSensorViewModel);
            }
            else if (sensor is AsetekProLedColorSensorViewModel ledSensor)
            {
                action = arg => (device as AsetekCoolerProViewModel).UpdateLedState(sensor as AsetekProLedColorSensorViewModel);
            }

            if (action != null)
            {
                // Calling the action once right away pushes the sensor's initial state to the
                // device before any change arrives.
                action(null);
                sensor.SensorChangedObservable.Subscribe(action);
            }

            return sensor;
        }

        public AsetekProSensorID GetIdFunc(ISensorViewModel sensor)
        {
            // The id is read back from the sensor through IAsetekProSensor.
            return (sensor as IAsetekProSensor).SensorId;
        }

        public double GetValue(DeviceCommunicationData data, ISensorViewModel sensor)
        {
            var type = AsetekCoolerProPathTokenParser.Instance.GetEnumValue<AsetekCoolerProSensorType>(data.DevicePathToken);

            switch (type)
            {
                case AsetekCoolerProSensorType.FanRpm:
                case AsetekCoolerProSensorType.PumpRpm:
                    // RPM is the first two bytes read as an unsigned 16-bit integer in the
                    // machine's byte order. On a little-endian host, bytes DC 05 give 1500.
                    return BitConverter.ToUInt16(data.Data, 0);

                case AsetekCoolerProSensorType.Temperature:
                    // Temperature is the first four bytes read as a single-precision float.
                    return BitConverter.ToSingle(data.Data, 0);

                default:
                    // Any other type, including both LED types, has no numeric value and yields
                    // NaN.
                    return Double.NaN;
            }
        }
    }
}
