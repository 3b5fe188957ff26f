/*
 * Keeps sensor and device settings and per-sensor notification settings in memory, and persists
 * each group to its own JSON file. SettingsCache wraps two SettingsStore instances, keyed by id
 * strings, and its getters fall back to defaults supplied by the caller when no entry exists. A
 * store signals each change to a subject that is throttled to one second, so a burst of changes
 * leads to one save once the store has been quiet for a second. Dispose cancels that pending save
 * and writes at once. A setting that implements ISettingsRelated first removes every stored entry
 * it reports as related, and only then is it stored.
 */
namespace CyvaVan.DeviceCache.Services
{
    using CyvaVan.DeviceCache.Items.Devices;
    using CyvaVan.DeviceCache.Items.Sensors;
    using CyvaVan.DeviceCache.Items.Settings;
    using CyvaVan.DeviceCache.Items.Settings.HddMonitoring;
    using CyvaVan.DeviceCache.Items.Settings.Led;
    using CyvaVan.Common.Shared;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Threading;

    public class SettingsCache : IDisposable, IHddMonitoringSettings
    {
        /// <summary>
        /// Shares one dictionary with the sensor and device ids, so this key is stored alongside
        /// them in the same settings file.
        /// </summary>
        private const string StorageHddSettingKey = "DisableStorageMonitoring";
        private readonly SettingsStore settings = new SettingsStore("Settings.");
        private readonly SettingsStore notifications = new SettingsStore("Notifications.");

        public void SetSensorSettings(BaseSensor sensor, BaseSettings setting)
        {
            if (sensor != null)
            {
                // The related entries are removed before the new value is written, so if IsRelated
                // accepts the entry already held for this sensor, that entry goes too and is then
                // replaced.
                ISettingsRelated settingsRelated = setting as ISettingsRelated;
                if (settingsRelated != null)
                {
                    settings.RemoveSettings(settingsRelated.IsRelated);
                }

                // Nothing happens for a null sensor, and SetSettings also ignores a null setting.
                settings.SetSettings(sensor.Id, setting);
            }
        }

        public void SetDeviceSettings(BaseDevice device, BaseSettings setting)
        {
            if (device != null)
            {
                ISettingsRelated settingsRelated = setting as ISettingsRelated;
                if (settingsRelated != null)
                {
                    settings.RemoveSettings(settingsRelated.IsRelated);
                }

                settings.SetSettings(device.Id, setting);
            }
        }

        public void SetNotifications(BaseSensor sensor, BaseSettings setting)
        {
            if (sensor != null)
            {
                // Notifications skip the related-entry removal that the settings store performs.
                notifications.SetSettings(sensor.Id, setting);
            }
        }

        /// <summary>
        /// The sensor must not be null. The default object gets the sensor's type and is returned
        /// without being stored, so each miss builds a new one.
        /// </summary>
        public BaseSettings GetSensorSettings(BaseSensor sensor, Func<SensorType, BaseSettings> defaultSettingsCreator)
        {
            if (settings.Contains(sensor.Id))
            {
                return settings.GetSettings(sensor.Id);
            }
            else
            {
                return defaultSettingsCreator(sensor.SensorType);
            }
        }

        public BaseSettings GetDeviceSettings(BaseDevice device, Func<BaseSettings> defaultSettingsCreator)
        {
            if (settings.Contains(device.Id))
            {
                return settings.GetSettings(device.Id);
            }
            else
            {
                return defaultSettingsCreator();
            }
        }

        public BaseSettings GetNotifications(BaseSensor sensor)
        {
            if (notifications.Contains(sensor.Id))
            {
                return notifications.GetSettings(sensor.Id);
            }
            // Callers get null, not a default, when no notification setting has been stored.
            return null;
        }

        /// <summary>
        /// Only the settings store is touched; notification entries for the same id stay until
        /// ClearNotifications.
        /// </summary>
        public void RemoveSettings(string sensorId)
        {
            settings.RemoveSettings(sensorId);
        }

        public void ClearNotifications(string sensorId)
        {
            notifications.RemoveSettings(sensorId);
        }

        public void Dispose()
        {
            // Each store's Dispose writes its file synchronously.
            settings.Dispose();
            notifications.Dispose();
        }

        public void SetDisableHddMonitoring(HddMonitoringSettings setting)
        {
            settings.SetSettings(StorageHddSettingKey, setting);
        }

        /// <summary>
        /// Falls back to a new HddMonitoringSettings filled by FillDefault when the key is missing
        /// or holds a value of another type.
        /// </summary>
        public bool DisableStorageMonitoring()
        {
            HddMonitoringSettings settings = null;
            if (this.settings.Contains(StorageHddSettingKey))
            {
                settings = this.settings.GetSettings(StorageHddSettingKey) as HddMonitoringSettings;
            }

            if (settings == null)
            {
                settings = new HddMonitoringSettings();
                settings.FillDefault();
            }

            return settings.DisableStorageMonitoring;
        }
    }

    public class SettingsStore : IDisposable
    {
        /// <summary>
        /// Shared by every store; each store adds its own file name to this folder.
        /// </summary>
        private static string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Elmetec\\CUE4\\Settings");

        private readonly ConcurrentDictionary<string, BaseSettings> settings;
        private readonly IDisposable subscription;
        /// <summary>
        /// Lets only one save run at a time, whether it comes from the throttled subscription or
        /// from Dispose.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Carries no data; each OnNext only marks the dictionary as changed.
        /// </summary>
        private readonly Subject<object> onChange = new Subject<object>();

        private readonly string fileName;
        private JsonSerializerSettings jsonSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            Formatting = Formatting.Indented
        };

        public SettingsStore(string fileName)
        {
            this.fileName = Path.Combine(filePath, fileName);
            // The file is read synchronously during construction, before any change can be
            // signalled.
            settings = ReadSettings();
            // Throttle waits for a one-second quiet gap. Changes at 0 s, 0.5 s and 1.2 s give a
            // single save at about 2.2 s, run on a scheduler thread rather than the caller's.
            subscription = onChange.Throttle(TimeSpan.FromMilliseconds(1000)).Subscribe(s => SaveSettings());
        }

        public void RemoveSettings(string sensorId)
        {
            BaseSettings oldSettings;
            // A save is scheduled only when a key was actually removed, so removing an unknown id
            // writes nothing.
            if (settings.ContainsKey(sensorId))
            {
                if (settings.TryRemove(sensorId, out oldSettings))
                {
                    onChange.OnNext(null);
                }
            }
        }

        public void RemoveSettings(Func<BaseSettings, bool> predicate)
        {
            // Keys are collected into a list first, then each is removed by id. Every removal
            // signals a change, and the throttle merges these into one save.
            settings
                .Where(p => predicate(p.Value))
                .Select(p => p.Key)
                .ToList()
                .ForEach(RemoveSettings);
        }

        public void SetSettings(string id, BaseSettings setting)
        {
            if (id != null && setting != null)
            {
                if (settings.ContainsKey(id))
                {
                    // When the stored value compares equal with == to the incoming one, the method
                    // returns without storing it or scheduling a save.
                    if (settings[id] == setting)
                    {
                        return;
                    }
                }

                settings[id] = setting;
                onChange.OnNext(null);
            }
        }

        public BaseSettings GetSettings(string id)
        {
            // Throws for an unknown id, so callers check Contains first, as SettingsCache does.
            return settings[id];
        }

        public bool Contains(string id)
        {
            return settings.ContainsKey(id);
        }

        public void Dispose()
        {
            // Stops any pending throttled save, then writes directly. The semaphore keeps this
            // write from overlapping a save that is already running.
            subscription.Dispose();
            SaveSettings();
        }

        private ConcurrentDictionary<string, BaseSettings> ReadSettings()
        {
            // A missing file, unreadable or invalid JSON, and content that deserializes to null
            // each yield an empty dictionary.
            if (File.Exists(fileName))
            {
                try
                {
                    string str = File.ReadAllText(fileName);
                    // TypeNameHandling.Auto writes and reads type names, so concrete BaseSettings
                    // subclasses are restored rather than the base type.
                    var result = JsonConvert.DeserializeObject<ConcurrentDictionary<string, BaseSettings>>(str, jsonSettings);
                    return result != null
                        ? result
                        : new ConcurrentDictionary<string, BaseSettings>();
                }
                catch(Exception)
                {
                    return new ConcurrentDictionary<string, BaseSettings>();
                }
            }
            else
            {
                return new ConcurrentDictionary<string, BaseSettings>();
            }
        }

        private void SaveSettings()
        {
            semaphore.Wait();

            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }

            try
            {
                string str = JsonConvert.SerializeObject(
                    settings.ToDictionary(
                        p => p.Key,
                        p => p.Value),
                    jsonSettings);

                // The whole file is overwritten with the current snapshot on every save.
                File.WriteAllText(fileName, str);
            }
            finally
            {
                semaphore.Release();
            }
        }
    }
}
