/*
 * Keeps a shared registry of connected hardware devices keyed by a generated id string and answers
 * device and sensor lookups by extracting the device id from a sensor id. The communication
 * provider's OnVisit stream feeds it: incoming data is grouped per device instance, a device is
 * created through DeviceFactory the first time its id is seen, marked alive if its lifetime is
 * limited, and then handed its data. Sensor settings, notifications and direct-light requests are
 * grouped by owning device and forwarded to that device. Notification, firmware-progress,
 * autodetect and switch-to-hardware events are republished through Rx subjects, and a pro device's
 * firmware update waits for its bootloader device to appear before continuing. One lock object
 * serializes the compound operations on the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.DeviceCache.Items.Firmware;
using CyvaVan.DeviceCache.Items.Sensors;
using CyvaVan.DeviceCache.Items.Devices;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;
using System.Collections.Concurrent;
using CyvaVan.DeviceCache.Items.Values;
using CyvaVan.DeviceCache.Items.Devices.Interfaces;
using System.Text.RegularExpressions;
using System.Reactive.Linq;
using CyvaVan.DeviceCache.Items.Settings;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.DeviceCache.Utils;
using System.Reactive.Subjects;
using CyvaVan.DeviceCache.Items.Settings.DirectLight;
using CyvaVan.Common.DevicesDefinitions;
using CyvaVan.DeviceCache.Items.Settings.DebugLogging;
using CyvaVan.DeviceCache.Items.Settings.HddMonitoring;
using CyvaVan.DeviceCache.Items.Settings.Device.Enums;

namespace CyvaVan.DeviceCache.Services
{
    public class GlobalDeviceCache : IDisposable
    {
        /// <summary>
        /// ConcurrentDictionary makes single calls atomic but not sequences such as
        /// enumerate-then-remove, so those sequences take this lock. C# locks are re-entrant, so
        /// locked methods can call GetDevice or the cleanup methods, which lock again on the same
        /// thread.
        /// </summary>
        private readonly object locker = new object();

        /// <summary>
        /// Keyed by the id from IdGererator.GenerateDeviceId. Fake devices are stored here too but
        /// are filtered out of GetDevices.
        /// </summary>
        private ConcurrentDictionary<string, BaseDevice> devices = new ConcurrentDictionary<string, BaseDevice>();

        private readonly CommunicationProvider communicationProvider;

        private readonly SettingsCache settingsCache;

        private readonly NotificationService notificationService;

        private readonly ExternalTemperatureService externalTemperatureService;

        private readonly DebugLoggingService loggingService;

        private Subject<NotificationTriggeredInfo> onNotificationTriggered = new Subject<NotificationTriggeredInfo>();

        private Subject<FirmwareUpdateProgress> onFirmwareUpdateProgress = new Subject<FirmwareUpdateProgress>();

        private Subject<AutodetectResultInfo> onAutodetectCompleted = new Subject<AutodetectResultInfo>();

        private Subject<string> onSwitchToHardwareCompleted = new Subject<string>();

        /// <summary>
        /// Raised only when GetDeviceOrCreate inserts a new device; FirmwareUpdate listens here for
        /// the bootloader device.
        /// </summary>
        private Subject<BaseDevice> onDeviceAppearance = new Subject<BaseDevice>();

        /// <summary>
        /// The devId group keeps everything before the sensor part. For
        /// "vid&lt;A&gt;pid&lt;B&gt;serial&lt;S&gt;index&lt;0&gt;senstype&lt;Fan&gt;sensindex&lt;2&gt;"
        /// it captures "vid&lt;A&gt;pid&lt;B&gt;serial&lt;S&gt;index&lt;0&gt;".
        /// </summary>
        private Regex deviceIdPattern = new Regex("^(?<devId>vid<\\w+>pid<\\w+>serial<.*>index<\\d+>)senstype<.+>sensindex<\\d+>$", RegexOptions.Compiled);

        private IDisposable communicationSubscription;

        private IDisposable notificationSubscription;

        private IDisposable bootloaderSubscription;

        public int LongRunningTaskCount { get; set; }

        public GlobalDeviceCache(ICommunicationProvider communicationProvider, SettingsCache settingsCache, NotificationService notificationService, ExternalTemperatureService externalTemperatureService, DebugLoggingService loggingService)
        {
            // The provider must be the concrete CommunicationProvider; otherwise the as cast
            // yields null and the OnVisit subscription below throws.
            this.communicationProvider = communicationProvider as CommunicationProvider;
            this.settingsCache = settingsCache;
            this.notificationService = notificationService;
            this.externalTemperatureService = externalTemperatureService;
            this.loggingService = loggingService;
            this.notificationSubscription = this.notificationService.NotificationTriggered.Subscribe(delegate(NotificationTriggeredInfo s)
            {
                onNotificationTriggered.OnNext(s);
            });
            // From here on OnVisit runs whenever the provider publishes, which may be concurrent
            // with the public methods.
            communicationSubscription = this.communicationProvider.OnVisit.Subscribe(OnVisit);
        }

        public IObservable<NotificationTriggeredInfo> NotificationTriggered => onNotificationTriggered;

        public IObservable<FirmwareUpdateProgress> FirmwareUpdateProgressChanged => onFirmwareUpdateProgress;

        public IObservable<AutodetectResultInfo> AutodetectCompleted => onAutodetectCompleted;

        public IObservable<string> SwitchToHardwareCompleted => onSwitchToHardwareCompleted;

        protected IObservable<BaseDevice> OnDeviceAppearance => onDeviceAppearance;

        /// <summary>
        /// A sensor id that does not match the pattern is looked up as an empty device id.
        /// </summary>
        public BaseDevice GetDeviceForSensor(string sensorId)
        {
            return GetDevice(ParseDeviceIdFromSensorId(sensorId));
        }

        public BaseDevice GetDevice(string deviceId)
        {
            lock (locker)
            {
                BaseDevice value;
                devices.TryGetValue(deviceId, out value);
                return value;
            }
        }

        /// <summary>
        /// Disconnected and expired devices are purged only when this method runs, so other lookups
        /// can still see them until then.
        /// </summary>
        public List<BaseDevice> GetDevices()
        {
            lock (locker)
            {
                CleanupLifetimeLimitedObjects();
                CleanupDisconnectedObjects();
                return (from d in devices.Values
                        where !(d is IFakeDevice)
                        select d).ToList();
            }
        }

        /// <summary>
        /// When the owning device is not found, the first CueVirtualDevice in the cache answers
        /// instead. That fallback enumerates the dictionary without taking the lock.
        /// </summary>
        public BaseSensor GetSensor(string sensorId)
        {
            string deviceId = ParseDeviceIdFromSensorId(sensorId);
            BaseDevice baseDevice = GetDevice(deviceId);
            if (baseDevice == null)
            {
                baseDevice = (from d in devices.Values
                              where d is CueVirtualDevice
                              select d).FirstOrDefault();
            }

            return baseDevice?.GetSensor(sensorId);
        }

        /// <summary>
        /// Returns null, not an empty list, when the device is unknown.
        /// </summary>
        public List<BaseSensor> GetSensors(string deviceId)
        {
            return GetDevice(deviceId)?.Sensors.Values.ToList();
        }

        public object GetSensorValue(string sensorId)
        {
            // Null when the sensor is missing or does not implement IGetSensorObjectValue.
            return (GetSensor(sensorId) as IGetSensorObjectValue)?.GetSensorObjectValue();
        }

        public List<object> GetLastSensorValue(string sensorId)
        {
            return (GetSensor(sensorId) as ISensorValue)?.GetLastSensorValues();
        }

        /// <summary>
        /// Settings are applied with isNeedSave true. SetDefaultSensorSettings applies the same
        /// grouping with isNeedSave false.
        /// </summary>
        public void SetSensorSettings(List<SensorSettingPair> settings)
        {
            foreach (DeviceSettings deviceSetting in GetDeviceSettings(settings))
            {
                deviceSetting.Device.ProcessSensorSettings(deviceSetting.Settings, isNeedSave: true);
            }
        }

        public void SetDeviceSettings(BaseDevice device, BaseSettings settings)
        {
            device.ProcessDeviceSettings(settings, isNeedSave: true);
        }

        public void SetDefaultSensorSettings(List<SensorSettingPair> settings)
        {
            foreach (DeviceSettings setting in GetDeviceSettings(settings))
            {
                setting.Device.ProcessSensorSettings(setting.Settings, isNeedSave: false);
            }
        }

        /// <summary>
        /// The predicate passes only LED sensors, so only lighting returns to hardware control.
        /// </summary>
        public void SwitchHardwareLight(string deviceId)
        {
            lock (locker)
            {
                BaseDevice device = GetDevice(deviceId);
                device?.SwitchToHardware((BaseSensor s) => s.SensorType.IsLed());
            }
        }

        /// <summary>
        /// For a pro device, a one-shot subscription is set up before the update starts, so the
        /// bootloader's appearance cannot be missed. The first BaseProDeviceBootloader that appears
        /// then receives the same path plus the original device id. Only one such handoff is
        /// pending at a time: a second call disposes the earlier subscription.
        /// </summary>
        public void FirmwareUpdate(BaseDevice device, string path)
        {
            if (device is BaseProDevice)
            {
                lock (locker)
                {
                    bootloaderSubscription?.Dispose();
                    bootloaderSubscription = (from d in (from d in OnDeviceAppearance
                                where d is BaseProDeviceBootloader
                                select d).Take(1)
                     select d).Subscribe(delegate (BaseDevice d)
                     {
                         (d as IFirmwareUpdateSupported).FirmwareUpdate(path, device.Id);
                     });
                    (device as IFirmwareUpdateSupported).FirmwareUpdate(path, null);
                    // The pro device leaves the cache right after its update starts, so any later
                    // visit under the same id creates a fresh instance.
                    BaseDevice removedDevice = null;
                    devices.TryRemove(device.Id, out removedDevice);
                }
            }
            else if (device is BaseFirmwareUpdateSupportedDevice)
            {
                (device as BaseFirmwareUpdateSupportedDevice).FirmwareUpdate(path, null);
            }
        }

        /// <summary>
        /// Settings with a null Settings value, or whose device is not cached, are dropped by
        /// GetDeviceSettings.
        /// </summary>
        public void SetNotifications(List<SensorSettingPair> settings)
        {
            foreach (DeviceSettings deviceSetting in GetDeviceSettings(settings))
            {
                deviceSetting.Device.ProcessNotifications(deviceSetting.Settings);
            }
        }

        /// <summary>
        /// Pairs with no DirectLight are dropped and the rest are grouped by the device id parsed
        /// from the sensor Id. Devices that are not cached or do not implement
        /// IDirectLightSupported are skipped. ToList evaluates the whole query before any device is
        /// called.
        /// </summary>
        public void SetDirectLight(List<SensorDirectLightPair> directLightPairs)
        {
            ((from g in from s in directLightPairs
                             where s.DirectLight != null
                             group s by ParseDeviceIdFromSensorId(s.Sensor.Id)
              select new DeviceDirectLights
              {
                  Device = GetDevice(g.Key) as IDirectLightSupported,
                  Settings = g.ToList()
              } into d
              where d.Device != null
              select d).ToList()).ForEach(delegate (DeviceDirectLights dev)
              {
                  dev.Device.SetDirectLight(dev.Settings);
              });
        }

        /// <summary>
        /// The service reports which kinds of action were suppressed. Each device then clears its
        /// sensor alerts and restores initial settings for the sensors the predicate selects: fans
        /// and pumps when fanAction is set, LEDs when ledAction is set. LEDs are skipped for
        /// devices currently in direct-light mode.
        /// </summary>
        public void SuppressNotification()
        {
            notificationService.SuppressNotification(out bool fanAction, out bool ledAction);
            lock (locker)
            {
                foreach (BaseDevice device in devices.Values)
                {
                    device.SuppressAlertForAllSensors();
                    device.SetInitialSettings((BaseSensor sens) => (fanAction && (sens.SensorType.IsFan() || sens.SensorType.IsPump())) || (ledAction && sens.SensorType.IsLed() && !IsDeviceInDirectLight(device)));
                }
            }
        }

        public void SetDebugLoggingSettings(IntegrationDebugLoggingSettings settings)
        {
            loggingService.SetDebugLoggingSettings(settings);
        }

        public void SetDebugLoggingServiceInteractionSettings(DebugLoggingServiceInteractionSettings settings)
        {
            loggingService.SetDebugLoggingServiceInteractionSettings(settings);
        }

        public void SetCoolingLoggingSettings(IntegrationCoolingLoggingSettings settings)
        {
            loggingService.SetCoolingLoggingSettings(settings);
        }

        public void DebugLoggingRemove()
        {
            loggingService.DebugLoggingRemove();
        }

        public void SetDisableHddMonitoring(HddMonitoringSettings settings)
        {
            settingsCache.SetDisableHddMonitoring(settings);
        }

        /// <summary>
        /// Besides its own subscriptions, this also disposes the notification service and settings
        /// cache passed into the constructor.
        /// </summary>
        public void Dispose()
        {
            communicationSubscription.Dispose();
            notificationSubscription.Dispose();
            bootloaderSubscription?.Dispose();
            notificationService.Dispose();
            settingsCache.Dispose();
        }

        /// <summary>
        /// Devices in direct-light mode are left alone, so the colour set through SetDirectLight is
        /// not overwritten.
        /// </summary>
        internal void AlertLeds(string color)
        {
            lock (locker)
            {
                foreach (BaseDevice item in from d in (IEnumerable<BaseDevice>)devices.Values
                                            where !IsDeviceInDirectLight(d)
                                            select d)
                {
                    item.AlertLeds(color);
                }
            }
        }

        /// <summary>
        /// Every device gets both fan and pump alerts, with no direct-light filter.
        /// </summary>
        internal void AlertFans()
        {
            lock (locker)
            {
                foreach (KeyValuePair<string, BaseDevice> device in devices)
                {
                    device.Value.AlertFans();
                    device.Value.AlertPumps();
                }
            }
        }

        internal void UpdateTemperatures()
        {
            lock (locker)
            {
                foreach (KeyValuePair<string, BaseDevice> device in devices)
                {
                    device.Value.UpdateTemperatures();
                }
            }
        }

        /// <summary>
        /// Progress is reported under FirmwareUpdateId rather than the device Id. A pro bootloader
        /// receives the original device id in FirmwareUpdate.
        /// </summary>
        internal void FirmwareUpdateProgress(IFirmwareUpdateSupported device, int percentage)
        {
            onFirmwareUpdateProgress.OnNext(Items.Firmware.FirmwareUpdateProgress.CreateProcess(device.FirmwareUpdateId, percentage));
        }

        internal void FirmwareUpdateError(IFirmwareUpdateSupported device, string error)
        {
            onFirmwareUpdateProgress.OnNext(Items.Firmware.FirmwareUpdateProgress.CreateError(device.FirmwareUpdateId, error));
        }

        /// <summary>
        /// Removal uses device.Id while the done event carries FirmwareUpdateId, so the event can
        /// name a different id from the entry removed.
        /// </summary>
        internal void FirmwareUpdateCompleted(IFirmwareUpdateSupported device)
        {
            lock (locker)
            {
                BaseDevice removedDevice = null;
                devices.TryRemove(device.Id, out removedDevice);
                onFirmwareUpdateProgress.OnNext(Items.Firmware.FirmwareUpdateProgress.CreateDone(device.FirmwareUpdateId));
            }
        }

        /// <summary>
        /// Grouping on DeviceInstance gives each device all its records in one ProcessData call per
        /// visit.
        /// </summary>
        private void OnVisit(DeviceCommunicationData[] data)
        {
            foreach (IGrouping<DeviceInstance, DeviceCommunicationData> grouping in from d in data
                                                                                    group d by d.DeviceInfo)
            {
                DeviceInstance key = grouping.Key;
                DeviceCommunicationData[] array2 = grouping.ToArray();

                // Null when DeviceFactory has no type for the pid; the null-conditional below then
                // drops that group's data.
                BaseDevice deviceOrCreate = GetDeviceOrCreate(key);

                // Refreshing the alive mark keeps the device from removal by
                // CleanupLifetimeLimitedObjects.
                if (deviceOrCreate is ILimitedLifetimeObject)
                {
                    (deviceOrCreate as ILimitedLifetimeObject).MarkAlive();
                }

                deviceOrCreate?.ProcessData(array2);
            }
        }

        /// <summary>
        /// The lookup and the insert are separate steps. AddOrUpdate stores this instance even if
        /// another one was added under the same id meanwhile. The device is visible in the cache
        /// before its default sensors and initial settings are applied outside the lock.
        /// </summary>
        private BaseDevice GetDeviceOrCreate(DeviceInstance instance)
        {
            string id = IdGererator.GenerateDeviceId(instance);
            BaseDevice device = GetDevice(id);
            if (device != null)
            {
                return device;
            }
            DeviceDistinguishInfo deviceTypeInfo = instance.DeviceTypeInfo;
            // The pid string is converted to int and cast to Pids to pick the device type. The
            // same int is stored on the device.
            int pid = VidPidConverter.ConvertPidFromStringToInt(deviceTypeInfo.Pid);
            device = DeviceFactory.CreateDevice(id, (Pids)pid, communicationProvider);
            if (device != null)
            {
                device.Pid = pid;
                device.Vid = VidPidConverter.ConvertVidFromStringToInt(deviceTypeInfo.Vid);
                device.Serial = instance.SerialNumber;
                device.Index = instance.Index;
                lock (locker)
                {
                    _ = devices.AddOrUpdate(device.Id, delegate (string s)
                    {
                        return device;
                    }, delegate (string s, BaseDevice d)
                    {
                        return device;
                    });
                    onDeviceAppearance.OnNext(device);
                }
                if (device is IProcessDefaultSensors)
                {
                    (device as IProcessDefaultSensors).InitDefaultSensors();
                }

                device.SetDeviceInitialSettings();
            }

            return device;
        }

        /// <summary>
        /// When the pattern does not match, the devId group's value is empty, so the result is an
        /// empty string.
        /// </summary>
        private string ParseDeviceIdFromSensorId(string sensorId)
        {
            Match match = deviceIdPattern.Match(sensorId);
            if (match.Groups.Count >= 1)
            {
                return match.Groups["devId"].Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// The query is deferred: device lookups happen while the caller enumerates. Unlike
        /// SetDirectLight, it groups by the sensor's DeviceCapableId.
        /// </summary>
        private IEnumerable<DeviceSettings> GetDeviceSettings(List<SensorSettingPair> settings)
        {
            var source = from g in from s in settings
                                   where s.Settings != null
                                   group s by ParseDeviceIdFromSensorId(s.Sensor.DeviceCapableId)
                         select new
                         {
                             Device = GetDevice(g.Key),
                             Settings = g.ToList()
                         } into d
                         where d.Device != null
                         select new DeviceSettings
                         {
                             Device = d.Device,
                             Settings = d.Settings
                         };
            return source;
        }

        /// <summary>
        /// The matching entries are copied with ToList before removal, so the dictionary is not
        /// changed while the query is enumerating it.
        /// </summary>
        private void CleanupLifetimeLimitedObjects()
        {
            lock (locker)
            {
                BaseDevice removedDevice = null;
                foreach (KeyValuePair<string, BaseDevice> item in (from d in (IEnumerable<KeyValuePair<string, BaseDevice>>)devices
                                                                   where d.Value is ILimitedLifetimeObject && !(d.Value as ILimitedLifetimeObject).IsAlive()
                                                                   select d).ToList())
                {
                    devices.TryRemove(item.Key, out removedDevice);
                }
            }
        }

        /// <summary>
        /// Removes devices whose State is Diconnected, again from a snapshot list.
        /// </summary>
        private void CleanupDisconnectedObjects()
        {
            lock (locker)
            {
                BaseDevice removedDevice = null;
                foreach (KeyValuePair<string, BaseDevice> item in (from d in (IEnumerable<KeyValuePair<string, BaseDevice>>)devices
                                                                   where d.Value != null && d.Value.State == BaseDeviceConnectionState.Diconnected
                                                                   select d).ToList())
                {
                    devices.TryRemove(item.Key, out removedDevice);
                }
            }
        }

        /// <summary>
        /// True only for devices that support direct light and report IsInDirectNow.
        /// </summary>
        private bool IsDeviceInDirectLight(BaseDevice device)
        {
            return device is IDirectLightSupported && (device as IDirectLightSupported).IsInDirectNow;
        }

        internal void RaiseAutodetectCompleted(AutodetectResultInfo result)
        {
            onAutodetectCompleted.OnNext(result);
        }

        internal void RaiseSwitchToHardwareCompleted(string deviceId)
        {
            onSwitchToHardwareCompleted.OnNext(deviceId);
        }
    }
}
