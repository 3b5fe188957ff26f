using System;
using System.Collections.Generic;

namespace CyvaVan.Common.Shared.Settings
{
    /// <summary>
    /// Typed values under string keys, written to the backing file on UpdateConfig.
    /// </summary>
    public interface IKeyValueStore
    {
        T Get<T>(string key);

        void Set<T>(string key, T value);

        void UpdateConfig();
    }

    /// <summary>
    /// Hands out the general store and the store of a profile.
    /// </summary>
    public interface IKeyValueStoreFactory
    {
        IKeyValueStore GetGeneralStore();

        IKeyValueStore GetProfileStore(String guid);

        void UpdateConfig();
    }

    /// <summary>
    /// The raw string settings of one file.
    /// </summary>
    public interface ISettingsCollection : IDictionary<string, string>
    {
        bool Initialize(string configPath);

        void UpdateConfigExt();
    }

    public interface IDebugLoggingSettings
    {
        bool EnableDebugLogging { get; set; }

        string LoggingFolder { get; set; }
    }

    public interface IStorageMonitoringSettings
    {
        bool DisableStorageMonitoring { get; set; }
    }

    /// <summary>
    /// Groups of sensors whose fans follow a shared temperature.
    /// </summary>
    public interface IGroupsService
    {
        CachedSettings.IReadableSettings Settings { get; }

        GroupSetting GetGroupSetting(DevicesDefinitions.Common.SensorInstance sensor);

        double GetGroupTemperature(DevicesDefinitions.Common.SensorInstance tempSource);

        IEnumerable<DevicesDefinitions.Common.SensorInstance> GetTempSensorsForParent(DevicesDefinitions.Common.DeviceInstance device);

        void SetOrUpdateGroupTemperature(DevicesDefinitions.Common.SensorInstance tempSource, double tempValue);
    }
}
