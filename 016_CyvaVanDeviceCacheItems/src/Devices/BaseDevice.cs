/*
 * Holds one device's identity and its sensors, keyed by generated ids, and turns settings into
 * DeviceCommunicationData that is pushed to the communication provider. Subclasses parse incoming
 * data in ProcessData and create sensors through ProcessSensor. They also supply the settings
 * types and the output bytes for sensor and device settings. Settings come from the global
 * settings cache, with defaults built by reflection from the subclass's settings types. While a
 * notification is active, fans, pumps and LEDs are given alert settings and flagged InAlertState,
 * which stops ordinary sensor settings from being sent until the flag is cleared.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.DeviceCache.Items.Sensors;
using CyvaVan.DeviceCache.Items.Settings;
using CyvaVan.DeviceCache.Items.Settings.Device.Enums;
using Newtonsoft.Json;
using CyvaVan.DeviceCache.Items.Settings.Fan;
using CyvaVan.DeviceCache.Items.Settings.Led;
using CyvaVan.DeviceCache.Items.Settings.Pump;
using CyvaVan.DeviceCache.Utils;

namespace CyvaVan.DeviceCache.Items.Devices
{
    public abstract class BaseDevice
    {
        /// <summary>
        /// What settings that send nothing to the device give.
        /// </summary>
        protected static readonly IEnumerable<DeviceCommunicationData> EmptyOutput = Enumerable.Empty<DeviceCommunicationData>();

        /// <summary>
        /// Every outgoing message leaves through SendCommunicationData, which hands it to this
        /// provider's OnControlDataArrived.
        /// </summary>
        private readonly ICommunicationProvider communicationProvider;

        public BaseDevice(string id, ICommunicationProvider communicationProvider)
        {
            // A new device starts with no sensors and in the Connected state; Capabilities stays
            // null until AddCapability is first called.
            Id = id;
            Sensors = new ConcurrentDictionary<string, BaseSensor>();
            State = BaseDeviceConnectionState.Connected;
            this.communicationProvider = communicationProvider;
        }

        [JsonProperty("id")]
        public string Id { get; private set; }

        [JsonProperty("vid")]
        public int Vid { get; set; }

        [JsonProperty("pid")]
        public int Pid { get; set; }

        /// <summary>
        /// Serial, Index, State and Sensors are left out of JSON; Serial and Index are used instead
        /// to build the DeviceInstance that addresses outgoing data.
        /// </summary>
        [JsonIgnore]
        public string Serial { get; set; }

        [JsonIgnore]
        public int Index { get; set; }

        [JsonIgnore]
        public BaseDeviceConnectionState State { get; set; }

        [JsonProperty("device-name")]
        public string DeviceName { get; set; }

        [JsonProperty("firmware-version")]
        public string FirmwareVersion { get; set; }

        [JsonProperty("bootloader-version")]
        public string BootloaderVersion { get; set; }

        [JsonProperty("capabilities")]
        public Dictionary<string, object> Capabilities { get; set; }

        [JsonIgnore]
        public ConcurrentDictionary<string, BaseSensor> Sensors { get; set; }

        [JsonIgnore]
        protected virtual bool IsSingleExternalSettings => false;

        /// <summary>
        /// Updates the device.
        /// </summary>
        /// <param name="data">The data.</param>
        public abstract void ProcessData(DeviceCommunicationData[] data);

        /// <summary>
        /// Gets the sensor by its identifier.
        /// </summary>
        /// <param name="sensorId">The sensor identifier.</param>
        /// <returns>
        /// Instance of <see cref="BaseSensor" />
        /// </returns>
        public BaseSensor GetSensor(string sensorId)
        {
            // Returns null rather than throwing when the id is unknown, so callers such as
            // ProcessSensor can treat null as "not seen yet".
            if (Sensors.TryGetValue(sensorId, out BaseSensor data))
            {
                return data;
            }

            return null;
        }

        /// <summary>
        /// Removes the sensor by its identifier.
        /// </summary>
        /// <param name="sensorId">The sensor identifier.</param>
        public void RemoveSensor(string sensorId)
        {
            BaseSensor data = null;
            // Removing an id that is not present does nothing.
            Sensors.TryRemove(sensorId, out data);
        }

        /// <summary>
        /// Gets the type of the sensor setting.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns><see cref="System.Type"/> instance.</returns>
        public Type GetSensorSettingType(SensorType type)
        {
            return InternalGetSensorSettings(type);
        }

        /// <summary>
        /// Gets the type of the device setting.
        /// </summary>
        /// <returns><see cref="System.Type"/> instance.</returns>
        public Type GetDeviceSettingType()
        {
            return InternalGetDeviceSettings();
        }

        /// <summary>
        /// Sets the device initial settings.
        /// </summary>
        public virtual void SetDeviceInitialSettings()
        {
            // CreateDefaultDeviceSettings is passed to the cache as the factory for default
            // settings. It yields null when the subclass has no device settings type or
            // FillDefault fails, and a null result means nothing is sent.
            var setting = GlobalLocator.SettingsCache.GetDeviceSettings(this, CreateDefaultDeviceSettings);

            if (setting != null)
            {
                ProcessDeviceSettings(setting);
            }
        }

        /// <summary>
        /// Processes the sensor settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="isNeedSave">Indicates if settings should be stored as well as applied</param>
        public void ProcessSensorSettings(List<SensorSettingPair> settings, bool isNeedSave)
        { 
            // Each pair goes through the private overload, which sends nothing for a sensor in
            // alert state, so a saved setting reaches the device only once the alert is cleared
            // and the settings are applied again.
            foreach (var setting in settings)
            {
                // Settings are always applied; stored in the cache only when isNeedSave is set, so
                // stored ones take effect the next time the sensor is initialised.
                if (isNeedSave)
                {
                    GlobalLocator.SettingsCache.SetSensorSettings(setting.Sensor, setting.Settings);
                }
                ProcessSensorSettings(setting);
            }
        }

        /// <summary>
        /// Processes the device settings.
        /// </summary>
        /// <param name="isNeedSave">Indicates if settings should be stored as well as applied</param>
        public void ProcessDeviceSettings(BaseSettings setting, bool isNeedSave)
        {
            // Stored first when isNeedSave is set, and always sent to the device.
            if (isNeedSave)
            {
                GlobalLocator.SettingsCache.SetDeviceSettings(this, setting);
            }
            // Device settings have no alert check, so they are sent even while a notification is
            // active.
            ProcessDeviceSettings(setting);
        }

        /// <summary>
        /// Processes the sensor notifications.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public void ProcessNotifications(List<SensorSettingPair> settings)
        {
            foreach (var setting in settings)
            {
                // Only registers each pair with the notification service; no data is sent to the
                // device here.
                ProcessNotifications(setting);
            }
        }

        /// <summary>
        /// Switches devices sensors to hardware control.
        /// </summary>
        /// <param name="predicate">Sensors filter</param>
        public virtual void SwitchToHardware(Func<BaseSensor, bool> predicate)
        {
            // Re-applies the initial path to each matching sensor, so a sensor gets alert settings
            // if a notification is active and its stored or default settings otherwise.
            foreach (var sensor in Sensors.Values.Where(predicate))
            {
                SetInitialSettings(sensor);
            }
        }

        /// <summary>
        /// Suppresses the alert for all sensors.
        /// </summary>
        public void SuppressAlertForAllSensors()
        {
            foreach (var sensor in Sensors.Values)
            {
                // Only clears the flag; nothing is sent, but later calls to ProcessSensorSettings
                // for these sensors are no longer skipped.
                sensor.InAlertState = false;
            }
        }

        /// <summary>
        /// Sets the initial settings.
        /// </summary>
        /// <param name="predicate">The predicate.</param>
        public void SetInitialSettings(Func<BaseSensor, bool> predicate)
        {
            foreach (var sensor in Sensors.Values.Where(predicate))
            {
                SetInitialSettings(sensor);
            }
        }

        internal virtual void AlertFan(BaseSensor sensor)
        {
            // Non-fan sensors are ignored, so callers may pass any sensor.
            if (sensor.SensorType.IsFan())
            {
                var setting = GlobalLocator.SettingsCache.GetSensorSettings(sensor, CreateDefaultSensorSettings) as BaseFanSettings;

                if (setting == null)
                {
                    return;
                }

                var alertSettings = setting.GetAlertSettings();

                if (alertSettings == null)
                {
                    return;
                }

                var settingsPair = new SensorSettingPair(sensor, alertSettings);

                // The flag is cleared first so the private ProcessSensorSettings does not skip the
                // alert settings. It is then set so ordinary settings are blocked until
                // SuppressAlertForAllSensors clears it.
                sensor.InAlertState = false;

                ProcessSensorSettings(settingsPair);

                sensor.InAlertState = true;
            }
        }

        internal virtual void AlertPump(BaseSensor sensor)
        {
            if (sensor.SensorType.IsPump())
            {
                var setting = GlobalLocator.SettingsCache.GetSensorSettings(sensor, CreateDefaultSensorSettings) as BasePumpSettings;

                if (setting == null)
                {
                    return;
                }

                var alertSettings = setting.GetAlertSettings();

                if (alertSettings == null)
                {
                    return;
                }

                var settingsPair = new SensorSettingPair(sensor, alertSettings);

                sensor.InAlertState = false;

                ProcessSensorSettings(settingsPair);

                sensor.InAlertState = true;
            }
        }

        internal virtual void AlertLed(BaseSensor sensor, string color)
        {
            if (sensor.SensorType.IsLed())
            {
                var setting = GlobalLocator.SettingsCache.GetSensorSettings(sensor, CreateDefaultSensorSettings) as BaseLedSettings;

                if (setting == null)
                {
                    return;
                }

                // Unlike the fan and pump paths, the output is built and sent here directly rather
                // than through ProcessSensorSettings, and InAlertState is again set only after
                // sending.
                var alertSettings = setting.GetAlertSettings(color);
                var settingsPair = new SensorSettingPair(sensor, alertSettings);

                sensor.InAlertState = false;

                var data = ProcessSettingsForSensor(settingsPair);

                foreach (var dataObject in data)
                {
                    SendCommunicationData(dataObject);
                }

                sensor.InAlertState = true;
            }
        }

        internal virtual void AlertFans()
        {
            // Entries with a null value are filtered out, and ToList takes a snapshot so the loop
            // does not enumerate the live concurrent dictionary while alerts are applied.
            var fanSensors = Sensors.Where(s => s.Value != null && s.Value.SensorType.IsFan()).Select(s => s.Value).ToList();

            foreach (var sensor in fanSensors)
            {
                AlertFan(sensor);
            }
        }

        internal virtual void AlertPumps()
        {
            var pumpSensors = Sensors.Where(s => s.Value != null && s.Value.SensorType.IsPump()).Select(s => s.Value).ToList();

            foreach (var sensor in pumpSensors)
            {
                AlertPump(sensor);
            }
        }

        internal virtual void AlertLeds(string value)
        {
            // The color is read once and shared by every LED on this device.
            var color = GlobalLocator.NotificationService.GetNotificationColor();
            var ledSensors = Sensors.Where(s => s.Value != null && s.Value.SensorType.IsLed()).Select(s => s.Value).ToList();

            foreach (var sensor in ledSensors)
            {
                AlertLed(sensor, color);
            }
        }

        internal virtual void UpdateTemperatures()
        {
            var sensors = Sensors.Select(s => s.Value).ToList();

            foreach (var sensor in sensors)
            {
                // Only sensors whose cached or default settings implement
                // ITemperatureBasedSettings and report an external temperature sensor are updated.
                var settings = GlobalLocator.SettingsCache.GetSensorSettings(sensor, CreateDefaultSensorSettings) as ITemperatureBasedSettings;

                if (settings != null && settings.HasExternalTemperatureSensor())
                {
                    var data = ProcessExternalTemperatureForSensor(sensor, settings);
                    // Results with a null DeviceInfo, as the base
                    // ProcessExternalTemperatureForSensor is documented to give, are skipped and
                    // the next sensor is tried.
                    if (data.DeviceInfo == null)
                    {
                        continue;
                    }

                    SendCommunicationData(data);

                    // Devices with a single shared external temperature setting stop after the
                    // first message is sent, so at most one is sent per call.
                    if (IsSingleExternalSettings)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Processes the sensor value.
        /// </summary>
        /// <typeparam name="T">Type</typeparam>
        /// <param name="type">The type.</param>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        /// <returns><see cref="BaseSensor"/> instance</returns>
        protected BaseSensor ProcessSensor<T>(SensorType type, int index, T value)
        {
            // Uses the same id scheme as GetSensorValue, so a value stored here is found there for
            // the same type and index.
            var sensorId = IdGererator.GenerateSensorId(Id, type, index);
            var sensor = GetSensor(sensorId);

            if (sensor == null)
            {
                // On the first reading of a sensor it is created, registered and given its initial
                // settings before its value is set. Later readings for the same id only update the
                // value.
                sensor = SensorFactory.CreateSensor(type, sensorId, index);

                Sensors.TryAdd(sensorId, sensor);

                SetInitialSettings(sensor);
            }

            // The value is set only when the sensor holds values of type T; otherwise the sensor
            // is returned unchanged.
            if (sensor is IOnlyValue<T> sensorValue)
            {
                sensorValue.SetCurrentValue(value);
            }

            return sensor;
        }

        /// <summary>
        /// Creates the default sensor settings.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>Instance <see cref="BaseSettings"/></returns>
        protected BaseSettings CreateDefaultSensorSettings(SensorType type)
        {
            var settingsType = GetSensorSettingType(type);

            if (settingsType != null)
            {
                // Activator.CreateInstance needs a public parameterless constructor, and the cast
                // throws if the subclass returns a type not derived from BaseSettings.
                var setting = (BaseSettings)Activator.CreateInstance(settingsType);

                // A settings object whose FillDefault returns false is discarded and null is
                // returned, so no defaults are sent.
                if (setting.FillDefault())
                {
                    return setting;
                }
            }

            return null;
        }

        /// <summary>
        /// Creates the default device settings.
        /// </summary>
        /// <returns>Instance <see cref="BaseSettings"/></returns>
        protected BaseSettings CreateDefaultDeviceSettings()
        {
            var settingsType = GetDeviceSettingType();

            if (settingsType != null)
            {
                var setting = (BaseSettings)Activator.CreateInstance(settingsType);

                if (setting.FillDefault())
                {
                    return setting;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the sensor value.
        /// </summary>
        /// <typeparam name="T">Type</typeparam>
        /// <param name="type">The type.</param>
        /// <param name="index">The index.</param>
        /// <returns>Sensor value</returns>
        protected T GetSensorValue<T>(SensorType type, int index)
        {
            var sensorId = IdGererator.GenerateSensorId(Id, type, index);
            var sensor = GetSensor(sensorId);

            if (sensor is IOnlyValue<T> sensorValue)
            {
                return sensorValue.Value;
            }

            // A missing sensor and a sensor of another value type give the same result, for
            // example 0 when T is int.
            return default(T);
        }

        protected DeviceInstance GetDeviceInstance()
        {
            // Pid comes before Vid in the DeviceInstance constructor arguments.
            return new DeviceInstance(VidPidConverter.ConvertPidFromIntToString(Pid),
                                      VidPidConverter.ConvertVidFromIntToString(Vid),
                                      Serial,
                                      Index);
        }

        protected void SendCommunicationData(DeviceCommunicationData data)
        {
            communicationProvider.OnControlDataArrived(data);
        }

        protected DeviceCommunicationData GetExternalTemperatureCommunicationData(BaseSensor sensor, ITemperatureBasedSettings settings, DevicePathToken pathToken = default(DevicePathToken))
        {
            var bytes = settings.GetExternalTemperatureBytes(this);
            // The path is the sensor index byte followed by the settings bytes. For sensor index 2
            // and settings bytes {10, 20}, path is {2, 10, 20}. The cast keeps only the low 8 bits
            // of the index.
            var path = new byte[bytes.Length + 1];

            path[0] = (byte)sensor.Index;
            Buffer.BlockCopy(bytes, 0, path, 1, bytes.Length);

            return new DeviceCommunicationData(GetDeviceInstance(), pathToken, path);
        }

        private void ProcessSensorSettings(SensorSettingPair setting)
        {
            // Sensors showing alert settings keep them; ordinary settings are dropped, not queued.
            if (setting.Sensor.InAlertState)
            {
                return;
            }

            var data = ProcessSettingsForSensor(setting);

            foreach (var dataObject in data)
            {
                SendCommunicationData(dataObject);
            }
        }

        private void ProcessDeviceSettings(BaseSettings setting)
        {
            var data = ProcessSettingsForDevice(setting);

            foreach (var dataObject in data)
            {
                SendCommunicationData(dataObject);
            }
        }

        private void ProcessNotifications(SensorSettingPair setting)
        {
            GlobalLocator.NotificationService.SetNotification(setting);
        }

        protected void SetInitialSettings(BaseSensor sensor)
        {
            if (GlobalLocator.NotificationService.IsNotificationTriggered)
            {
                // While a notification is triggered, a matching alert replaces the normal
                // settings, and the early return also skips registering the sensor's stored
                // notifications.
                if (sensor.SensorType.IsFan() && GlobalLocator.NotificationService.IsFansNotified())
                {
                    AlertFan(sensor);
                    return;
                }

                if (sensor.SensorType.IsPump() && GlobalLocator.NotificationService.IsFansNotified())
                {
                    AlertPump(sensor);
                    return;
                }

                if (sensor.SensorType.IsLed() && GlobalLocator.NotificationService.IsLedsNotified())
                {
                    AlertLed(sensor, GlobalLocator.NotificationService.GetNotificationColor());
                    return;
                }
            }

            // Without an active alert for the sensor, its stored settings, or defaults when none
            // are stored, are sent, and then its cached notifications are handed to the
            // notification service.
            var setting = GlobalLocator.SettingsCache.GetSensorSettings(sensor, CreateDefaultSensorSettings);

            if (setting != null)
            {
                ProcessSensorSettings(new SensorSettingPair(sensor, setting));
            }

            var settingsPair = new SensorSettingPair(sensor, GlobalLocator.SettingsCache.GetNotifications(sensor));

            ProcessNotifications(settingsPair);
        }

        /// <summary>
        /// Gets the type of the sensor setting.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns><see cref="System.Type"/> instance</returns>
        protected abstract Type InternalGetSensorSettings(SensorType type);

        /// <summary>
        /// Gets the type of the device setting.
        /// </summary>
        /// <returns><see cref="System.Type"/> instance</returns>
        protected abstract Type InternalGetDeviceSettings();

        /// <summary>
        /// Processes the sensor settings.
        /// </summary>
        /// <param name="settingPair">The setting pair.</param>
        /// <returns>
        /// Sequence of <see cref="DeviceCommunicationData"/>
        /// </returns>
        protected abstract IEnumerable<DeviceCommunicationData> ProcessSettingsForSensor(SensorSettingPair settingPair);

        /// <summary>
        /// Processes the device settings.
        /// </summary>
        /// <returns>
        /// Sequence of <see cref="DeviceCommunicationData"/>
        /// </returns>
        protected abstract IEnumerable<DeviceCommunicationData> ProcessSettingsForDevice(BaseSettings settingPair);

        /// <summary>
        /// Data that hands an external temperature to the sensor; empty (no device) for devices that
        /// take none.
        /// </summary>
        protected internal virtual DeviceCommunicationData ProcessExternalTemperatureForSensor(BaseSensor sensor, ITemperatureBasedSettings settings)
        {
            // The base version yields default(DeviceCommunicationData); devices that accept an
            // external temperature override this, typically through
            // GetExternalTemperatureCommunicationData.
            return default(DeviceCommunicationData);
        }

        protected void AddCapability(string key, object data)
        {
            // The dictionary is created on the first call; a repeated key overwrites the earlier
            // value.
            if (Capabilities == null)
            {
                Capabilities = new Dictionary<string, object>();
            }

            Capabilities[key] = data;
        }
    }
}
