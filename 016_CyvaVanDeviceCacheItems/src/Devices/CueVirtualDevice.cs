/*
 * Ignores all incoming data, declares no settings types, and turns no settings into commands. It
 * still builds external-temperature commands through the base helper. Sensors are made on demand
 * from structured ids. CreateSensor reads the index from a sensindex<...> part, creates a
 * temperature sensor, and gives it a DeviceCapableId from MutateSensorId. It then stores the
 * sensor and applies initial settings. MutateSensorId joins an id generated for the fixed class
 * instance with the senstype<...> tail of the sensor id.
 */
using System;
using System.Collections.Generic;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.DeviceCache.Items.Settings;
using CyvaVan.DeviceCache.Items.Sensors;
using CyvaVan.DeviceCache.Items.Devices.Interfaces;
using System.Text;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.DeviceCache.Utils;

namespace CyvaVan.DeviceCache.Items.Devices
{
    public class CueVirtualDevice : BaseDevice, IFakeDevice
    {
        public CueVirtualDevice(string id, ICommunicationProvider communicationProvider) : base(id, communicationProvider)
        {
        }

        /// <summary>
        /// Every item is discarded, so nothing received here updates the device or its sensors.
        /// </summary>
        public override void ProcessData(DeviceCommunicationData[] data)
        {
        }

        /// <summary>
        /// Neither the device nor any sensor type has a settings type, so both lookups return null.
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
        /// Both setting handlers end at once, so applying settings never emits a command.
        /// </summary>
        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForDevice(BaseSettings settingPair)
        {
            yield break;
        }

        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForSensor(SensorSettingPair settingPair)
        {
            yield break;
        }

        protected internal override DeviceCommunicationData ProcessExternalTemperatureForSensor(BaseSensor sensor, ITemperatureBasedSettings settings)
        {
            return GetExternalTemperatureCommunicationData(sensor, settings);
        }

        /// <summary>
        /// Returns the cached sensor when present. Otherwise the id must hold a sensindex&lt;n&gt;
        /// part: without it, GetIdPart gives an empty string and Convert.ToInt32 throws a
        /// FormatException.
        /// </summary>
        public BaseSensor CreateSensor(string sensorId)
        {
            BaseSensor sensor = GetSensor(sensorId);
            if (sensor == null)
            {
                int sensorIndex = Convert.ToInt32(GetIdPart(sensorId, "sensindex"));
                sensor = SensorFactory.CreateSensor(SensorType.Temperature, sensorId, sensorIndex);
                sensor.DeviceCapableId = MutateSensorId(sensorId);
                this.Sensors.TryAdd(sensorId, sensor);
                SetInitialSettings(sensor);
            }
            return sensor;
        }

        /// <summary>
        /// Returns the text between the first '&lt;' and the first '&gt;' found after key. For
        /// example, "a sensindex&lt;7&gt; senstype&lt;x&gt;" with key "sensindex" gives "7". The
        /// result is empty when the key or either bracket is absent.
        /// </summary>
        private string GetIdPart(string value, string key)
        {
            var result = string.Empty;
            int pos = value.IndexOf(key);
            if (pos >= 0)
            {
                int s = value.IndexOf("<", pos);
                int e = value.IndexOf(">", pos);
                if (s >= 0 && e >= 0)
                {
                    result = value.Substring((s+1), (e-s-1));
                }
            }
            return result;
        }

        public static DeviceInstance GetClassInstance()
        {
            DeviceInstance deviceInstance = new DeviceInstance(new DeviceDistinguishInfo("cue-virtual-device", "1b1c"), string.Empty);
            return deviceInstance;
        }

        /// <summary>
        /// For "a sensindex&lt;7&gt; senstype&lt;x&gt;" the result is the generated id followed by
        /// "senstype&lt;x&gt;", so any text before senstype&lt; is dropped. Without senstype&lt;
        /// only the generated id is returned.
        /// </summary>
        public static string MutateSensorId(string value)
        {
            var id = IdGererator.GenerateDeviceId(GetClassInstance());
            int index = value.IndexOf("senstype<");
            if (index >= 0)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(id);
                sb.Append(value.Substring(index));
                return sb.ToString();
            }
            return id;
        }
    }
}
