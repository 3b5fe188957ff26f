/*
 * Wraps one SDK device index and turns its name, its sensor readings and any subclass extras into
 * DeviceCommunicationData records keyed by device instance and sensor-type token. Subclasses
 * choose which sensor classes to read. They can also rename or reject each reading in PostProcess,
 * whose base version numbers fan and temperature names. The map from SDK sensor class to sensor
 * type is static and is built from the first non-null SDK seen, so all devices share it.
 */
using System;
using System.Collections.Generic;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.CpuId;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.CpuId;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Module.Common;

namespace CyvaVan.Module.CpuIdDevice.Devices
{
    internal abstract class BaseCpuIdDevice
    {
        protected const string SensorNameTemperature = "Temp";
        protected const string SensorNameFan = "Fan";
        protected const string SensorNameVBat = "VBat";
        protected const string SensorNameVCore = "VCPU";
        protected const string SensorNameCore = "Core";
        protected const string SensorNameTotal = "Load";
        protected const string SensorNameCpuLoad = "CPU";
        protected const string SensorNamePackage = "Package";
        protected const string SensorNameBatteryCharge = "Battery";
        /// <summary>
        /// Keys are the SDK's sensor class ids. Any class a subclass lists in SensorClasses must be
        /// present here, or the lookup in CollectData throws.
        /// </summary>
        private static Dictionary<int, CpuIdDeviceSensorType> sensorTypes;

        protected readonly ICpuIdRemote sdk;
        protected readonly int deviceIndex;
        protected readonly string deviceName;
        protected readonly string southBridgeModel;
        protected readonly string northBridgeModel;
        protected DeviceInstance deviceInstance;

        /// <summary>
        /// Name and bridge models are read from the SDK once, here, so later collections report
        /// these snapshots. The instance uses the device index as its serial, and a subclass
        /// constructor may replace it afterwards.
        /// </summary>
        protected BaseCpuIdDevice(ICpuIdRemote cpuidsdk, int index, string pid)
        {
            sdk = cpuidsdk;
            InitSensorTypes(sdk);

            deviceIndex = index;
            deviceInstance = new DeviceInstance(pid, "1b1c", deviceIndex.ToString());
            deviceName = GetDeviceName();
            southBridgeModel = GetSouthBridgeModel();
            northBridgeModel = GetNorthBridgeModel();
        }

        public bool MatchSensorType(int sensorId, int sensorType)
        {
            // Only bits 22 through 27, selected by the mask 0x0FC00000, are compared. For example,
            // 0x00400001 and 0x00400FFF both mask to 0x00400000 and so match.
            return (sensorId & 0x0FC00000) == (sensorType & 0x0FC00000);
        }

        public void CollectData(IList<DeviceCommunicationData> collection)
        {
            // A device whose trimmed name is empty emits no records at all, which makes the
            // component drop it.
            if (string.IsNullOrEmpty(deviceName))
            {
                return;
            }

            var valueNameData = new DeviceCommunicationData(deviceInstance, CpuIdDevicePathTokenParser.Instance.CreateToken(CpuIdDeviceSensorType.DeviceName), ByteDataSerializer.ConvertToBytes(deviceName));
            collection.Add(valueNameData);
            var deviceTypeInfo = deviceInstance.DeviceTypeInfo;
            // Bridge models are read for every device but sent only for the mainboard identity.
            if (deviceTypeInfo.Vid == "1b1c" && deviceInstance.DeviceTypeInfo.Pid == "mainboard")
            {
                collection.Add(new DeviceCommunicationData(deviceInstance, CpuIdDevicePathTokenParser.Instance.CreateToken(CpuIdDeviceSensorType.SouthBridgeModel), ByteDataSerializer.ConvertToBytes(southBridgeModel)));
                collection.Add(new DeviceCommunicationData(deviceInstance, CpuIdDevicePathTokenParser.Instance.CreateToken(CpuIdDeviceSensorType.NorthBridgeModel), ByteDataSerializer.ConvertToBytes(northBridgeModel)));
            }

            // These locals are passed by ref to every read and are reused across sensors and
            // classes.
            var sensorName = string.Empty;
            var sensorId = 0;
            var sensorValue = 0.0f;
            var numberOfSensors = 0;

            foreach (var sensorClass in SensorClasses)
            {
                numberOfSensors = sdk.GetNumberOfSensors(deviceIndex, sensorClass);

                for (var j = 0; j < numberOfSensors; j++)
                {
                    // Short-circuiting means PostProcess is never called for a failed read. A
                    // reading is sent only when both the read succeeds and PostProcess accepts it.
                    if (TryReadSensorInfo(j, sensorClass, ref sensorId, ref sensorName, ref sensorValue) && PostProcess(j, sensorClass, ref sensorId, ref sensorName, ref sensorValue))
                    {
                        var sensorValueData = new DeviceCommunicationData(deviceInstance, CpuIdDevicePathTokenParser.Instance.CreateToken(sensorTypes[sensorClass]), ByteDataSerializer.ConvertWithName(sensorValue, sensorName));
                        collection.Add(sensorValueData);
                    }
                }
            }

            // Extra records are appended after all sensor records, even when no sensor was read.
            CustomCollectData(collection);
        }

        protected virtual void CustomCollectData(IList<DeviceCommunicationData> collection)
        {
        }

        /// <summary>
        /// Fan and temperature readings get names numbered by their index within the class. Other
        /// classes keep the SDK name. The base version accepts every reading.
        /// </summary>
        protected virtual bool PostProcess(int sensorIndex, int sensorClass, ref int sensorId, ref string sensorName, ref float sensorValue)
        {
            if (sensorClass == sdk.SensorClassFan)
            {
                sensorName = BuildNumberedName(SensorNameFan, sensorIndex);
            }
            else if (sensorClass == sdk.SensorClassTemperature)
            {
                sensorName = BuildNumberedName(SensorNameTemperature, sensorIndex);
            }

            return true;
        }

        protected string BuildNumberedName(string startName, int sensorIndex)
        {
            // For example, "Fan" with index 2 gives "Fan #2".
            return startName + " #" + sensorIndex;
        }

        protected abstract IEnumerable<int> SensorClasses { get; }

        private string GetDeviceName()
        {
            // A null name becomes empty and surrounding whitespace is removed, so a blank name
            // fails the check in CollectData.
            return (sdk.GetDeviceName(deviceIndex) ?? string.Empty).Trim();
        }

        private string GetSouthBridgeModel()
        {
            return (sdk.GetSouthBridgeModel() ?? string.Empty).Trim();
        }

        private string GetNorthBridgeModel()
        {
            return (sdk.GetNorthBridgeModel() ?? string.Empty).Trim();
        }

        private bool TryReadSensorInfo(int sensorIndex, int sensorClass, ref int sensorId, ref string sensorName, ref float sensorValue)
        {
            var sensorMin = 0.0f;
            var sensorMax = 0.0f;
            var sensorUnit = 0;
            // Minimum, maximum and unit are read into locals and then discarded. Only id, name and
            // value reach the caller.
            var result = sdk.GetSensorInfos(deviceIndex, sensorIndex, sensorClass, ref sensorId, ref sensorName, ref sensorUnit, ref sensorValue, ref sensorMin, ref sensorMax);
            return result;
        }

        private void InitSensorTypes(ICpuIdRemote sdk)
        {
            // The map is built only while it is null or empty. A null SDK leaves it unbuilt for a
            // later device to fill.
            if (sensorTypes == null || sensorTypes.Count == 0)
            {
                if (sdk != null)
                {
                    sensorTypes = new Dictionary<int, CpuIdDeviceSensorType>
                    {
                        { sdk.SensorClassFan, CpuIdDeviceSensorType.Fan },
                        { sdk.SensorClassFanPwm, CpuIdDeviceSensorType.FanPwm },
                        { sdk.SensorClassTemperature, CpuIdDeviceSensorType.Temperature },
                        { sdk.SensorClassVoltage, CpuIdDeviceSensorType.Voltage },
                        { sdk.SensorClassUtilization, CpuIdDeviceSensorType.Load },
                        { sdk.SensorClassLevel, CpuIdDeviceSensorType.BatteryCharge }
                    };
                }
            }
        }
    }
}
