using System.Collections.Generic;

using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Settings.Led;

namespace CyvaVan.Core.Settings
{
    /// <summary>
    /// Writeable Settings
    /// </summary>
    public interface IWriteableSettings : IReadableSettings, IContainsDebugLoggingSettings,
        IContainsStorageMonitoringSettings
    {
        /// <summary>
        /// Changes the current profile
        /// </summary>
        /// <param name="id">Profile Id</param>
        void ChangeCurrentProfile(string id);
        /// <summary>
        /// Save Debug Logging Settings
        /// </summary>
        /// <param name="settings">Debug Logging Settings Object</param>
        void SaveDebugLoggingSettings(DebugLoggingSettings settings);
        /// <summary>
        /// Save Storage Monitoring Settings
        /// </summary>
        /// <param name="settings">Storage Monitoring Settings Object</param>
        void SaveStorageMonitoringSettings(StorageMonitoringSettings settings);

        /// <summary>
        /// Adds profile settings to all profile lists
        /// </summary>
        /// <param name="profile">Profile data object</param>
        void SaveProfileSettings(ProfileSettings profile);
        /// <summary>
        /// Remove Profile based on specific profile id
        /// </summary>
        /// <param name="guid">Profile id</param>
        void RemoveProfile(string guid);

        /// <summary>
        /// Save Liquid Cooler Setting
        /// </summary>
        /// <param name="settings">Liquid Cooler Setting object</param>
        void SaveLiquidCooler(LiquidCoolerSettings settings);

        /// <summary>
        /// Save Liquid Cooler Settings for a specific profile
        /// </summary>
        /// <param name="settings">List of Liquid Cooler Settings objects to be saved into a profile</param>
        /// <param name="profile">GUID of the profile to be saved into</param>
        void SaveLiquidCoolerProfile(List<LiquidCoolerSettings> settings, string profile);

        /// <summary>
        /// Save Led Strip General Setting
        /// </summary>
        /// <param name="settings">Led Strip General Setting Object</param>
        void SaveLedStripGeneralSettings(LedStripGeneralSettings settings);

        /// <summary>
        /// Save Led Strip Group Settings
        /// </summary>
        /// <param name="settings">Led Strip Group Settings Object</param>
        void SaveLedStripGroupSettings(LedStripGroupSettings settings);

        /// <summary>
        /// Save Led Strip Group Settings for a specific profile
        /// </summary>
        /// <param name="settings">List of Led Strip Group Settings Objects to be saved into a profile</param>
        /// <param name="profile">GUID of the profile to be saved into</param>
        void SaveLedStripGroupProfile(List<LedStripGroupSettings> settings, string profile);

        /// <summary>
        /// Save Coolit LED Setting
        /// </summary>
        /// <param name="settings">Coolit LED Setting object</param>
        void SaveCoolitLedSettings(CoolitLedSettings settings);

        /// <summary>
        /// Save Coolit LED Settings for a specific profile
        /// </summary>
        /// <param name="settings">List of Coolit LED Settings objects to be saved into a profile</param>
        /// <param name="profile">GUID of the profile to be saved into</param>
        void SaveCoolitLedProfileSettings(List<CoolitLedSettings> settings, string profile);

        /// <summary>
        /// Save Fan Setting
        /// </summary>
        /// <param name="settings">Configurable Fan Setting object</param>
        void SaveFanSettings(ConfigurableFanSetting settings);

        /// <summary>
        /// Save Fan Settings for a specific profile
        /// </summary>
        /// <param name="settings">List of Fan Settings objects to be saved into a profile</param>
        /// <param name="profile">GUID of the profile to be saved into</param>
        void SaveFanProfileSettings(List<ConfigurableFanSetting> settings, string profile);

        /// <summary>
        /// Saves multiple fans settings
        /// </summary>
        /// <param name="settings">List of Fan Settings object to be saved</param>
        void SaveFanSettingsBatch(IEnumerable<ConfigurableFanSetting> settings);

        /// <summary>
        /// Save Temperature Setting
        /// </summary>
        /// <param name="settings">Coolit Temperature Setting object</param>
        void SaveTempSettings(CoolitTempSettings settings);

        /// <summary>
        /// Save PSU OCP Setting
        /// </summary>
        /// <param name="settings">PSU OCP Setting object</param>
        void SaveOCPSettings(PSUOCPSettings settings);

        /// <summary>
        /// Save Notification Settings
        /// </summary>
        /// <param name="settings">Notification Settings object</param>
        void SaveNotificationSettings(SensorNotificationData settings);

        /// <summary>
        /// Save Group Setting 
        /// </summary>
        /// <param name="setting">Group Setting object</param>
        void SaveGroupSetting(GroupSetting setting);
        
        /// <summary>
        /// Save Group Settings for a specific profile
        /// </summary>
        /// <param name="settings">Group Settings to be saved into a profile</param>
        /// <param name="profile">GUID of the profile to be saved into</param>
        void SaveGroupProfileSettings(List<GroupSetting> settings, string profile);

        /// <summary>
        /// Copy Profile Settings from a profile to another
        /// </summary>
        /// <param name="to">Profile to be copied to</param>
        void CopyCurrentProfileSettings(string to);
        
        /// <summary>
        /// Save Dram Led Sync Setting Setting
        /// </summary>
        /// <param name="settings">Dram Led Sync Setting object</param>
        void SaveDramLedSyncSetSettings(DramLedSyncSetSettings settings);

        /// <summary>
        /// Save Dram Led Rgb Sync Set Setting Setting
        /// </summary>
        /// <param name="settings">Dram Led Sync Setting object</param>
        void SaveDramLedRgbSyncSetSettings(DramLedRgbSyncSetSettings settings);

        /// <summary>
        /// Save Dram Led Sync Setting Settings for a specific profile
        /// </summary>
        /// <param name="settings">Dram Led Sync Setting object</param>
        /// <param name="profile">GUID of the profile to be saved into</param>
        void SaveDramLedProfileSettings(List<DramLedSyncSetSettings> settings, string profile);

        /// <summary>
        /// Save Dram Led Rgb Sync Setting Settings for a specific profile
        /// </summary>
        /// <param name="settings">Dram Led Rgb Sync Setting object</param>
        /// <param name="profile">GUID of the profile to be saved into</param>
        void SaveDramLedRgbProfileSettings(List<DramLedRgbSyncSetSettings> settings, string profile);

        /// <summary>
        /// Save Asetek Pro Led Color Setting
        /// </summary>
        /// <param name="settings">Asetek Pro Led Color Setting object</param>
        void SaveAsetekProLedColorSettings(AsetekProLedColorSensorSettings settings);

        /// <summary>
        /// Save Asetek Pro Led Color Settings for a specific profile
        /// </summary>
        /// <param name="settings">List of Asetek Pro Led Color Settings objects to be saved into a profile</param>
        /// <param name="profile">GUID of the profile to be saved into</param>
        void SaveAsetekProLedColorProfileSettings(List<AsetekProLedColorSensorSettings> settings, string profile);

        /// <summary>
        /// Save Pro Device Fan Detection Type Setting
        /// </summary>
        /// <param name="settings">Pro Device Fan Detection Type Setting object</param>
        void SaveProDeviceFanDetectionTypeSettings(ProDeviceFanDetectionTypeSettings settings);

        /// <summary>
        /// Save Dram Rgb Pro Led Strip Extra Setting
        /// </summary>
        /// <param name="settings">Dram Rgb Pro Led Strip Extra Setting object</param>
        void SaveDramRgbProLedStripExtraSettings(DramRgbProLedStripExtraSettings settings);
    }
}
