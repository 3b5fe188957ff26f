/*
 * Turns incoming communication records from a CPU-ID source into cached sensor readings, a device
 * name and bridge-model capabilities. ProcessData classifies each record by its path token and
 * decodes a name and a value from its bytes. It then sends the value to the base class through
 * ProcessSensor, or stores text through DeviceName or AddCapability. The settings hooks return
 * null or empty sequences, so this device exposes no settings types and sends nothing back.
 */
using System;
using System.Collections.Generic;
using CyvaVan.Common.DevicesDefinitions.CpuId;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.CpuId;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.DeviceCache.Items.Sensors;
using CyvaVan.DeviceCache.Items.Settings;
using BatteryStatus = CyvaVan.DeviceCache.Items.Sensors.BatteryStatus;

namespace CyvaVan.DeviceCache.Items.Devices
{
    public class CpuIdDevice : BaseCpuIdDevice
    {
        #region Consts

        /// <summary>
        /// Capability keys for the bridge-model strings, so both bridge records always land under
        /// the same two fixed keys.
        /// </summary>
        private const string SouthBridgeModelKey = "south-bridge-model";
        private const string NorthBridgeModelKey = "north-bridge-model";

        #endregion

        #region Constructors

        public CpuIdDevice(string id, ICommunicationProvider communicationProvider)
            : base(id, communicationProvider)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returning null means the device offers no settings type.
        /// </summary>
        protected override Type InternalGetDeviceSettings()
        {
            return null;
        }

        protected override Type InternalGetSensorSettings(SensorType type)
        {
            return null;
        }

        /// <summary>
        /// Records are handled one by one in array order, so a later record of the same kind is
        /// processed after an earlier one.
        /// </summary>
        public override void ProcessData(DeviceCommunicationData[] data)
        {
            foreach (var item in data)
            {
                // The path token alone picks the switch branch below, whatever the payload holds.
                var sensorType = CpuIdDevicePathTokenParser.Instance.GetEnumValue<CpuIdDeviceSensorType>(item.DevicePathToken);
                // The name is decoded for every record, even text records, because both the index
                // and the temperature and voltage sub-types depend on it.
                var name = ByteDataDeserializer.ConvertNameFromBytes<float>(item.Data);
                var index = GetIndex(name);
                // Sensor types without a case below fall through, and their records are ignored.
                switch (sensorType)
                {
                    case CpuIdDeviceSensorType.DeviceName:
                        DeviceName = ByteDataDeserializer.ConvertStringFromBytes(item.Data);
                        break;
                    case CpuIdDeviceSensorType.Temperature:
                        var type = SensorType.Temperature;
                        // The prefix test is case-sensitive: "Core #2" gives TemperatureCore,
                        // "Package" gives TemperaturePackage, and any other name stays a plain
                        // Temperature.
                        if (name.StartsWith("Core"))
                        {
                            // Temperatre of CPU core.
                            type = SensorType.TemperatureCore;
                        }
                        else if (name.StartsWith("Package"))
                        {
                            // Temperature of CPU package.
                            type = SensorType.TemperaturePackage;
                        }
                        ProcessSensor(type, index, ByteDataDeserializer.ConvertFloatFromBytes(item.Data));
                        break;
                    case CpuIdDeviceSensorType.Voltage:
                        // Only the exact name "VBat" counts as the battery voltage; "VBAT" or
                        // "VBat1" are reported as VoltageCore.
                        ProcessSensor(name == "VBat" ? SensorType.VoltageBat : SensorType.VoltageCore, index, ByteDataDeserializer.ConvertFloatFromBytes(item.Data));
                        break;
                    case CpuIdDeviceSensorType.Fan:
                        ProcessSensor(SensorType.Fan, index, ByteDataDeserializer.ConvertFloatFromBytes(item.Data));
                        break;
                    case CpuIdDeviceSensorType.Load:
                        ProcessSensor(SensorType.Load, index, ByteDataDeserializer.ConvertFloatFromBytes(item.Data));
                        break;
                    case CpuIdDeviceSensorType.BatteryCharge:
                        ProcessSensor(SensorType.BatteryCharge, index, ByteDataDeserializer.ConvertFloatFromBytes(item.Data));
                        break;
                    case CpuIdDeviceSensorType.BatteryStatus:
                        // Only the first payload byte is read and cast to the enum, so the payload
                        // must hold at least one byte, and a value outside the named members is
                        // passed on unchecked.
                        ProcessSensor(SensorType.BatteryStatus, index, (BatteryStatus)item.Data[0]);
                        break;
                    case CpuIdDeviceSensorType.SouthBridgeModel:
                        AddCapability(SouthBridgeModelKey, ByteDataDeserializer.ConvertStringFromBytes(item.Data));
                        break;
                    case CpuIdDeviceSensorType.NorthBridgeModel:
                        AddCapability(NorthBridgeModelKey, ByteDataDeserializer.ConvertStringFromBytes(item.Data));
                        break;
                }
            }
        }

        /// <summary>
        /// As an iterator that yields nothing, this always gives callers an empty sequence, so no
        /// device settings are sent.
        /// </summary>
        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForDevice(BaseSettings settingPair)
        {
            yield break;
        }

        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForSensor(SensorSettingPair settings)
        {
            yield break;
        }

        #endregion
    }
}
