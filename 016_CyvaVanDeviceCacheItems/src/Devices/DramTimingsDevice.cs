/*
 * Decodes DRAM timing readings from device communication data into float sensors, and exposes no
 * settings. ProcessData parses each item's path token into a timing type, converts its bytes to a
 * float and passes it to ProcessSensor at index 0 under the matching sensor type. The settings and
 * external-temperature overrides return null, empty sequences or a default value, so nothing is
 * ever sent back to the device from here.
 */
using System;
using System.Collections.Generic;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Dram;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.DeviceCache.Items.Sensors;
using CyvaVan.DeviceCache.Items.Settings;

namespace CyvaVan.DeviceCache.Items.Devices
{
    public class DramTimingsDevice : BaseDevice
    {
        public DramTimingsDevice(string id, ICommunicationProvider communicationProvider) : base(id, communicationProvider)
        {
        }

        /// <summary>
        /// Returning null here and in InternalGetSensorSettings reports that neither the device nor
        /// its sensors have a settings type.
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
        /// Items are handled in array order. An item whose token parses to a type with no case here
        /// falls through the switch and is dropped without error. Every timing, including whole
        /// counts such as CAS latency or command rate, is read with ConvertFloatFromBytes, so the
        /// payload must hold a float encoding and is stored as a float sensor.
        /// </summary>
        public override void ProcessData(DeviceCommunicationData[] data)
        {
            foreach (DeviceCommunicationData d in data)
            {
                var type = DramTimingsPathTokenParser.Instance.GetEnumValue<Common.DevicesDefinitions.Dram.DramTimingsType>(d.DevicePathToken);

                switch (type)
                {
                    case Common.DevicesDefinitions.Dram.DramTimingsType.DramFrequency:
                        {
                            ProcessSensor(SensorType.DramFrequency, 0, ByteDataDeserializer.ConvertFloatFromBytes(d.Data));
                        }
                        break;

                    case Common.DevicesDefinitions.Dram.DramTimingsType.CasLatency:
                        {
                            ProcessSensor(SensorType.CasLatency, 0, ByteDataDeserializer.ConvertFloatFromBytes(d.Data));
                        }
                        break;

                    case Common.DevicesDefinitions.Dram.DramTimingsType.RasToCasDelay:
                        {
                            ProcessSensor(SensorType.RasToCasDelay, 0, ByteDataDeserializer.ConvertFloatFromBytes(d.Data));
                        }
                        break;

                    case Common.DevicesDefinitions.Dram.DramTimingsType.RasPrecharge:
                        {
                            ProcessSensor(SensorType.RasPrecharge, 0, ByteDataDeserializer.ConvertFloatFromBytes(d.Data));
                        }
                        break;

                    case Common.DevicesDefinitions.Dram.DramTimingsType.CycleTime:
                        {
                            ProcessSensor(SensorType.CycleTime, 0, ByteDataDeserializer.ConvertFloatFromBytes(d.Data));
                        }
                        break;

                    case Common.DevicesDefinitions.Dram.DramTimingsType.CommandRate:
                        {
                            ProcessSensor(SensorType.CommandRate, 0, ByteDataDeserializer.ConvertFloatFromBytes(d.Data));
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Both settings hooks yield nothing, so a settings change on this device produces no
        /// outgoing communication data.
        /// </summary>
        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForDevice(BaseSettings settingPair)
        {
            yield break;
        }

        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForSensor(SensorSettingPair settings)
        {
            yield break;
        }

        /// <summary>
        /// Returns the default DeviceCommunicationData instead of building a temperature command.
        /// </summary>
        protected internal override DeviceCommunicationData ProcessExternalTemperatureForSensor(BaseSensor sensor, ITemperatureBasedSettings settings)
        {
            return default(DeviceCommunicationData);
        }
    }
}
