/*
 * Gives read access to settings: the current profile's name and three groups of logging and
 * monitoring settings. Getters look up per-sensor LED, fan, group, cooler, notification and
 * temperature settings, and there is a list of profiles and a refresh. A second interface exposes
 * only the storage monitoring settings.
 */
using System.Collections.Generic;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Settings.Led;

namespace CyvaVan.Common.Shared.Settings.CachedSettings
{
    /// <summary>
    /// Read access to the general and the current profile's settings.
    /// </summary>
    public interface IReadableSettings
    {
        string CurrentProfile { get; }

        IDebugLoggingSettings DebugLogging { get; }

        ICoolingLoggingSettings CoolingLogging { get; }

        IStorageMonitoringSettings StorageMonitoring { get; }

        AsetekProLedColorSensorSettings GetAsetekProLedColorSensorSettings(SensorInstance sensor);

        CoolitLedSettings GetCoolitLedSettings(SensorInstance sensor);

        DramLedRgbSyncSetSettings GetDramLedRgbSyncSetSettings(SensorInstance sensor);

        DramLedSyncSetSettings GetDramLedSyncSetSettings(SensorInstance sensor);

        ConfigurableFanSetting GetFanSettings(SensorInstance sensor);

        GroupSetting GetGroupSetting(SensorInstance sensor);

        LedStripGeneralSettings GetLedStripGeneralSettings(SensorInstance sensor);

        LedStripGroupSettings GetLedStripGroupSettings(SensorInstance sensor);

        LiquidCoolerSettings GetLiquidCooler(SensorInstance sensor);

        SensorNotificationData GetNotificationSettings(SensorInstance sensor);

        /// <summary>
        /// Unlike the other getters, OCP settings are keyed by a PSU OCP page instance rather than
        /// by a sensor.
        /// </summary>
        PSUOCPSettings GetOCPSettings(PSUOCPPageInstance sensor);

        ProDeviceFanDetectionTypeSettings GetProDeviceFanDetectionTypeSettings(SensorInstance sensor);

        DramRgbProLedStripExtraSettings GetDramRgbProLedStripExtraSettings(SensorInstance sensor);

        List<ProfileSettings> GetProfiles();

        /// <summary>
        /// Looks up one profile by its guid string.
        /// </summary>
        ProfileSettings GetProfileSetting(string guid);

        CoolitTempSettings GetTempSettings(SensorInstance sensor);

        /// <summary>
        /// Update is the only member here that is not a read.
        /// </summary>
        void Update();
    }

    /// <summary>
    /// Lets a type expose just the storage monitoring settings, the same property that
    /// IReadableSettings declares.
    /// </summary>
    public interface IContainsStorageMonitoringSettings
    {
        IStorageMonitoringSettings StorageMonitoring { get; }
    }
}
