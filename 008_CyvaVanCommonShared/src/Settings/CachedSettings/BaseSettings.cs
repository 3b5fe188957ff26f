/*
 * Keeps device and profile settings read from key-value stores. BaseSettings runs first: if the
 * general store (null guid) has no profiles, it writes three default profiles and makes the
 * Balanced one current. ReadableSettings then reads the general settings, including the current
 * profile id, and only after that the per-profile settings from that profile's store. Each
 * settings collection sits in a SettingsList that locks every access. The getters look entries up
 * by sensor, and some fall back to defaults. ReadableSettingsFake returns fixed defaults and reads
 * no store.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Common.Shared.Settings.Synchronization;
using CyvaVan.Common.Shared.Utils;

namespace CyvaVan.Common.Shared.Settings.CachedSettings
{
    public abstract class BaseSettings
    {
        /// <summary>
        /// Key names in the key-value stores. ReadableSettings reads some of them through the
        /// null-guid general store and the rest through the store of the current profile.
        /// </summary>
        protected const string ProfilesKey = "Profiles";
        protected const string OCPSettingsKey = "OCPSettings";
        protected const string CurrentProfileKey = "CurrentProfile";
        protected const string LiquidCoolerSettingsCollectionKey = "LiquidCoolerSettingsCollection";
        protected const string AsetekProLedSettingsCollectionKey = "AsetekProLedSettingsCollection";
        protected const string CoolitLedSettingsCollectionKey = "CoolitLedSettingsCollection";
        protected const string LedStripGeneralSettingsKey = "LedStripGeneralSettingsCollection";
        protected const string LedStripGroupSettingsKey = "LedStripGroupSettingsCollection";
        protected const string NotificaitonSettingsKey = "NotificationSettings";
        protected const string FanSettingsKey = "FanSettings";
        protected const string DramLedSyncSetSettingsKey = "DramLedSyncSetSettings";
        protected const string DramLedRgbSyncSetSettingsKey = "DramLedRgbSyncSetSettings";
        protected const string TempSettingsKey = "TempSettings";
        protected const string GroupSettingsKey = "GroupSettings";
        protected const string DebugLoggingSettingsKey = "DebugLoggingSettings";
        protected const string CoolingLoggingSettingsKey = "CoolingLoggingSettings";
        protected const string StorageMonitoringSettingsKey = "StorageMonitoringSettings";
        protected const string ProDeviceFanDetectionTypeSettingsKey = "ProDeviceFanDetectionTypeSettings";
        protected const string DramRgbProLedStripExtraSettingsKey = "DramRgbProLedStripExtraSettings";

        /// <summary>
        /// Shared with subclasses. ReadValue asks it for a store per profile guid, and null selects
        /// the general store.
        /// </summary>
        protected readonly IKeyValueStoreFactory storeFactory;

        protected BaseSettings(IKeyValueStoreFactory keyValueStoreFactory)
        {
            storeFactory = keyValueStoreFactory;

            // The read, the emptiness check and any seeding all run inside this using block, so
            // the guard is disposed only after the default profiles are written.
            using (var guard = new ProfilesGuardLock())
            {
                // A null guid gives the same general store that ReadGeneral reads through
                // ReadValue(null, ...).
                IKeyValueStore store = storeFactory.GetProfileStore(null);
                store.UpdateConfig();

                // A missing Profiles key becomes an empty list, so a missing key and a stored
                // empty list both lead to seeding.
                IEnumerable<ProfileSettings> profileCollection = store.Get<List<ProfileSettings>>(ProfilesKey)
                                                            ?? ListHelper<ProfileSettings>.Create();

                // Seeding happens only when no profiles exist. Any non-empty stored list is left
                // as it is, even if it lacks a Balanced profile.
                if (profileCollection.Count() == 0)
                {
                    CreateBasicProfiles();
                }
            }
        }

        /// <summary>
        /// Writes the Performance, Balanced and Quiet profiles with Orders -3, -2 and -1, new GUID
        /// ids and empty titles. It also stores the Balanced profile's id as the current profile.
        /// </summary>
        private void CreateBasicProfiles()
        {
            var basicProfiles = new List<ProfileSettings>()
            {
                new ProfileSettings()
                {
                    Id = Guid.NewGuid().ToString(),
                    Order = -3,
                    Title = String.Empty,
                    Type = ProfileType.Performance
                },
                new ProfileSettings()
                {
                    Id = Guid.NewGuid().ToString(),
                    Order = -2,
                    Title = String.Empty,
                    Type = ProfileType.Balanced
                },
                new ProfileSettings()
                {
                    Id = Guid.NewGuid().ToString(),
                    Order = -1,
                    Title = String.Empty,
                    Type = ProfileType.Quiet
                }
            };

            // The list built above always holds a Balanced entry, so FirstOrDefault never returns
            // null here.
            string defaultProfileId = basicProfiles.FirstOrDefault(p => p.Type == ProfileType.Balanced).Id;

            IKeyValueStore store = storeFactory.GetProfileStore(null);
            // The profile list is stored before the current-profile id, so the stored id refers to
            // a profile already in the list.
            store.Set(ProfilesKey, basicProfiles);
            store.Set(CurrentProfileKey, defaultProfileId);
        }
    }

    public class ReadableSettingsFake : IReadableSettings, IContainsDebugLoggingSettings, IContainsStorageMonitoringSettings
    {
        /// <summary>
        /// One profile is created per fake, so its generated Id stays the same for the fake's
        /// lifetime. It matches the seeded Balanced profile in Order and Type.
        /// </summary>
        private readonly ProfileSettings balancedProfile = new ProfileSettings()
        {
            Id = Guid.NewGuid().ToString(),
            Order = -2,
            Title = String.Empty,
            Type = ProfileType.Balanced
        };

        /// <summary>
        /// Debug logging is off and the folder is null here, unlike the defaults set by the
        /// DebugLoggingSettings constructor.
        /// </summary>
        private readonly DebugLoggingSettings debugLoggingSettings = new DebugLoggingSettings()
        {
            EnableDebugLogging = false,
            LoggingFolder = null
        };

        private readonly CoolingLoggingSettings coolingLoggingSettings = new CoolingLoggingSettings()
        {
            Enabled = true
        };

        private readonly StorageMonitoringSettings storageMonitoringSettings = new StorageMonitoringSettings();

        public string CurrentProfile
        {
            get
            {
                return String.Empty;
            }
        }

        public IDebugLoggingSettings DebugLogging
        {
            get
            {
                return debugLoggingSettings;
            }
        }

        public ICoolingLoggingSettings CoolingLogging
        {
            get
            {
                return coolingLoggingSettings;
            }
        }

        public IStorageMonitoringSettings StorageMonitoring
        {
            get
            {
                return storageMonitoringSettings;
            }
        }

        public AsetekProLedColorSensorSettings GetAsetekProLedColorSensorSettings(SensorInstance sensor)
        {
            return new AsetekProLedColorSensorSettings();
        }

        public CoolitLedSettings GetCoolitLedSettings(SensorInstance sensor)
        {
            return new CoolitLedSettings();
        }

        public DramLedRgbSyncSetSettings GetDramLedRgbSyncSetSettings(SensorInstance sensor)
        {
            return new DramLedRgbSyncSetSettings();
        }

        public DramLedSyncSetSettings GetDramLedSyncSetSettings(SensorInstance sensor)
        {
            return new DramLedSyncSetSettings();
        }

        public ConfigurableFanSetting GetFanSettings(SensorInstance sensor)
        {
            return new ConfigurableFanSetting();
        }

        public GroupSetting GetGroupSetting(SensorInstance instance)
        {
            return new GroupSetting();
        }

        public LedStripGeneralSettings GetLedStripGeneralSettings(SensorInstance sensor)
        {
            return new LedStripGeneralSettings();
        }

        public LedStripGroupSettings GetLedStripGroupSettings(SensorInstance sensor)
        {
            return new LedStripGroupSettings();
        }

        public LiquidCoolerSettings GetLiquidCooler(SensorInstance sensor)
        {
            return new LiquidCoolerSettings();
        }

        public SensorNotificationData GetNotificationSettings(SensorInstance instance)
        {
            return new SensorNotificationData();
        }

        public PSUOCPSettings GetOCPSettings(PSUOCPPageInstance instance)
        {
            return new PSUOCPSettings();
        }

        public ProDeviceFanDetectionTypeSettings GetProDeviceFanDetectionTypeSettings(SensorInstance sensor)
        {
            return new ProDeviceFanDetectionTypeSettings();
        }

        public DramRgbProLedStripExtraSettings GetDramRgbProLedStripExtraSettings(SensorInstance sensor)
        {
            return new DramRgbProLedStripExtraSettings();
        }

        /// <summary>
        /// Each call returns a new single-item list that holds the same balancedProfile instance.
        /// </summary>
        public List<ProfileSettings> GetProfiles()
        {
            return new List<ProfileSettings>()
            {
                balancedProfile
            };
        }

        /// <summary>
        /// The guid is ignored, and the one Balanced profile is returned for any id.
        /// </summary>
        public ProfileSettings GetProfileSetting(string guid)
        {
            return balancedProfile;
        }

        public CoolitTempSettings GetTempSettings(SensorInstance sensor)
        {
            // Unlike the other getters, this one builds its result from the sensor through
            // CreateDefault.
            return CoolitTempSettings.CreateDefault(sensor);
        }

        public void Update()
        {
        }
    }

    /// <summary>
    /// Caches settings read from the stores. Update rebuilds every cached value and collection, and
    /// the getters only search these caches without touching the stores.
    /// </summary>
    public class ReadableSettings : BaseSettings, IReadableSettings, IContainsDebugLoggingSettings, IContainsStorageMonitoringSettings, IHddMonitoringSettings
    {
        /// <summary>
        /// Null when the store has no CurrentProfile key, because ReadGeneral gets no default
        /// provider for it.
        /// </summary>
        protected string currentProfile;
        protected DebugLoggingSettings debugLogging;
        protected CoolingLoggingSettings coolingLogging;
        protected StorageMonitoringSettings storageMonitoring;

        /// <summary>
        /// The references are readonly, but Init swaps the contents on every Update.
        /// </summary>
        protected readonly SettingsList<ProfileSettings> profiles = new SettingsList<ProfileSettings>();
        protected readonly SettingsList<CoolitTempSettings> coolitTempSettingCollection = new SettingsList<CoolitTempSettings>();

        protected readonly SettingsList<PSUOCPSettings> ocpSettingsCollection = new SettingsList<PSUOCPSettings>();
        protected readonly SettingsList<LiquidCoolerSettings> liquidCoolerSettingsCollection = new SettingsList<LiquidCoolerSettings>();
        protected readonly SettingsList<AsetekProLedColorSensorSettings> asetekProLedSettingsCollection = new SettingsList<AsetekProLedColorSensorSettings>();
        protected readonly SettingsList<CoolitLedSettings> coolitLedSettingsCollection = new SettingsList<CoolitLedSettings>();
        protected readonly SettingsList<LedStripGeneralSettings> ledStripGeneralSettingsCollection = new SettingsList<LedStripGeneralSettings>();
        protected readonly SettingsList<LedStripGroupSettings> ledStripGroupSettingsCollection = new SettingsList<LedStripGroupSettings>();
        protected readonly SettingsList<SensorNotificationData> notificationSettingsCollection = new SettingsList<SensorNotificationData>();
        protected readonly SettingsList<ConfigurableFanSetting> fanSettingCollection = new SettingsList<ConfigurableFanSetting>();
        protected readonly SettingsList<DramLedSyncSetSettings> dramLedSettingCollection = new SettingsList<DramLedSyncSetSettings>();
        protected readonly SettingsList<DramLedRgbSyncSetSettings> dramLedRgbSettingCollection = new SettingsList<DramLedRgbSyncSetSettings>();
        protected readonly SettingsList<GroupSetting> groupSettingCollection = new SettingsList<GroupSetting>();
        protected readonly SettingsList<ProDeviceFanDetectionTypeSettings> proDeviceFanDetectionTypeSettingsCollection = new SettingsList<ProDeviceFanDetectionTypeSettings>();
        protected readonly SettingsList<DramRgbProLedStripExtraSettings> dramRgbProLedStripExtraSettingsCollection = new SettingsList<DramRgbProLedStripExtraSettings>();


        public ReadableSettings(IKeyValueStoreFactory keyValueStoreFactory)
            : base(keyValueStoreFactory)
        {
            // Runs after the base constructor, so a first start reads the profiles that were just
            // seeded.
            Update();
        }

        /// <summary>
        /// General settings must load first, because UpdateProfileSettings reads currentProfile to
        /// choose the profile store. Swapping the two calls would read profile data from the
        /// previous profile's store.
        /// </summary>
        public void Update()
        {
            storeFactory.UpdateConfig();
            UpdateGeneralSettings();
            UpdateProfileSettings();
        }

        public string CurrentProfile
        {
            get
            {
                return currentProfile;
            }
        }

        public IDebugLoggingSettings DebugLogging
        {
            get
            {
                return debugLogging;
            }
        }

        public ICoolingLoggingSettings CoolingLogging
        {
            get
            {
                return coolingLogging;
            }
        }

        public IStorageMonitoringSettings StorageMonitoring
        {
            get
            {
                return storageMonitoring;
            }
        }

        /// <summary>
        /// When no entry's Sensor equals the given one, a new object built for that sensor is
        /// returned. It is not added to the cache.
        /// </summary>
        public AsetekProLedColorSensorSettings GetAsetekProLedColorSensorSettings(SensorInstance sensor)
        {
            return asetekProLedSettingsCollection.FirstOrDefault(s =>
            {
                return s.Sensor.Equals(sensor);
            })
            ?? new AsetekProLedColorSensorSettings(sensor);
        }

        /// <summary>
        /// Returns null when no entry matches, so callers must handle a missing result.
        /// </summary>
        public CoolitLedSettings GetCoolitLedSettings(SensorInstance sensor)
        {
            return coolitLedSettingsCollection.FirstOrDefault(s =>
            {
                return s.Sensor.Equals(sensor);
            });
        }

        /// <summary>
        /// Matches on membership in a Sensors list, so one entry can cover several sensors. The
        /// first entry that contains the sensor wins, and a new one is built if none does.
        /// </summary>
        public DramLedRgbSyncSetSettings GetDramLedRgbSyncSetSettings(SensorInstance sensor)
        {
            return dramLedRgbSettingCollection.FirstOrDefault(s =>
            {
                return s.Sensors.Contains(sensor);
            })
            ?? new DramLedRgbSyncSetSettings(sensor);
        }

        public DramLedSyncSetSettings GetDramLedSyncSetSettings(SensorInstance sensor)
        {
            return dramLedSettingCollection.FirstOrDefault(s =>
            {
                return s.Sensors.Contains(sensor);
            })
            ?? new DramLedSyncSetSettings(sensor);

        }

        /// <summary>
        /// Returns null when no entry matches.
        /// </summary>
        public ConfigurableFanSetting GetFanSettings(SensorInstance sensor)
        {
            return fanSettingCollection.FirstOrDefault(s =>
            {
                return s.Sensor.Equals(sensor);
            });
        }

        /// <summary>
        /// Compares against each entry's Instance rather than Sensor, and returns null when no
        /// entry matches.
        /// </summary>
        public GroupSetting GetGroupSetting(SensorInstance sensor)
        {
            return groupSettingCollection.FirstOrDefault(s =>
            {
                return s.Instance.Equals(sensor);
            });
        }

        /// <summary>
        /// Returns null when no entry matches.
        /// </summary>
        public LedStripGeneralSettings GetLedStripGeneralSettings(SensorInstance sensor)
        {
            return ledStripGeneralSettingsCollection.FirstOrDefault(s =>
            {
                return s.Sensor.Equals(sensor);
            });
        }

        /// <summary>
        /// Returns null when no entry matches.
        /// </summary>
        public LedStripGroupSettings GetLedStripGroupSettings(SensorInstance sensor)
        {
            return ledStripGroupSettingsCollection.FirstOrDefault(s =>
            {
                return s.Sensor.Equals(sensor);
            });
        }

        /// <summary>
        /// Falls back to LiquidCoolerSettings.CreateDefault(sensor) rather than a constructor. The
        /// default is not cached.
        /// </summary>
        public LiquidCoolerSettings GetLiquidCooler(SensorInstance sensor)
        {
            return liquidCoolerSettingsCollection.FirstOrDefault(s => { return s.Sensor.Equals(sensor); })
                   ?? LiquidCoolerSettings.CreateDefault(sensor);
        }

        public SensorNotificationData GetNotificationSettings(SensorInstance sensor)
        {
            return notificationSettingsCollection.FirstOrDefault(s =>
            {
                return s.Sensor.Equals(sensor);
            })
            ?? new SensorNotificationData(sensor);
        }

        /// <summary>
        /// Matches on the entry's PSUOCPPageInstance, and builds a new PSUOCPSettings for that
        /// instance if none matches.
        /// </summary>
        public PSUOCPSettings GetOCPSettings(PSUOCPPageInstance sensor)
        {
            return ocpSettingsCollection.FirstOrDefault(s =>
            {
                return s.Instance.Equals(sensor);
            })
            ?? new PSUOCPSettings(sensor);
        }

        /// <summary>
        /// Returns a new list on each call, so adding or removing items leaves the cache unchanged.
        /// The ProfileSettings objects inside are still the cached ones.
        /// </summary>
        public List<ProfileSettings> GetProfiles()
        {
            return profiles.AsList();
        }

        /// <summary>
        /// Returns null when no profile has this Id.
        /// </summary>
        public ProfileSettings GetProfileSetting(string guid)
        {
            return profiles.FirstOrDefault(p => p.Id == guid);
        }

        /// <summary>
        /// Falls back to CoolitTempSettings.CreateDefault(sensor) when nothing matches. The default
        /// is not cached.
        /// </summary>
        public CoolitTempSettings GetTempSettings(SensorInstance sensor)
        {
            return coolitTempSettingCollection.FirstOrDefault(s => { return s.Sensor.Equals(sensor); })
                   ?? CoolitTempSettings.CreateDefault(sensor);
        }

        public ProDeviceFanDetectionTypeSettings GetProDeviceFanDetectionTypeSettings(SensorInstance sensor)
        {
            return proDeviceFanDetectionTypeSettingsCollection.FirstOrDefault(s =>
            {
                return s.Sensor.Equals(sensor);
            }) ?? new ProDeviceFanDetectionTypeSettings(sensor);
        }

        /// <summary>
        /// Returns null when no entry matches.
        /// </summary>
        public DramRgbProLedStripExtraSettings GetDramRgbProLedStripExtraSettings(SensorInstance sensor)
        {
            return dramRgbProLedStripExtraSettingsCollection.FirstOrDefault(s =>
            {
                return s.Sensor.Equals(sensor);
            });
        }

        /// <summary>
        /// Reads every general-store value, with defaults for all but currentProfile. If the
        /// CurrentProfile key is missing, currentProfile becomes null and ReadProfile then passes
        /// null, so profile settings come from the general store.
        /// </summary>
        protected void UpdateGeneralSettings()
        {
            currentProfile = ReadGeneral<string>(CurrentProfileKey);
            debugLogging = ReadGeneral(DebugLoggingSettingsKey, () => { return new DebugLoggingSettings(); });
            coolingLogging = ReadGeneral(CoolingLoggingSettingsKey, () => { return new CoolingLoggingSettings(); });
            storageMonitoring = ReadGeneral(StorageMonitoringSettingsKey, () => { return new StorageMonitoringSettings(); });
            // Each collection falls back to an empty list when its key is missing. ReadGeneral
            // also strips null items before Init copies the list.
            profiles.Init(ReadGeneral(ProfilesKey, ListHelper<ProfileSettings>.Create));
            ledStripGeneralSettingsCollection.Init(ReadGeneral(LedStripGeneralSettingsKey, ListHelper<LedStripGeneralSettings>.Create));
            coolitTempSettingCollection.Init(ReadGeneral(TempSettingsKey, ListHelper<CoolitTempSettings>.Create));
            proDeviceFanDetectionTypeSettingsCollection.Init(ReadGeneral(ProDeviceFanDetectionTypeSettingsKey, ListHelper<ProDeviceFanDetectionTypeSettings>.Create));
            dramRgbProLedStripExtraSettingsCollection.Init(ReadGeneral(DramRgbProLedStripExtraSettingsKey, ListHelper<DramRgbProLedStripExtraSettings>.Create));
        }

        /// <summary>
        /// Every read here goes through ReadProfile and so uses the current currentProfile. That
        /// value must already be set by UpdateGeneralSettings.
        /// </summary>
        protected void UpdateProfileSettings()
        {
            asetekProLedSettingsCollection.Init(ReadProfile(AsetekProLedSettingsCollectionKey, ListHelper<AsetekProLedColorSensorSettings>.Create));
            coolitLedSettingsCollection.Init(ReadProfile(CoolitLedSettingsCollectionKey, ListHelper<CoolitLedSettings>.Create));
            fanSettingCollection.Init(ReadProfile(FanSettingsKey, ListHelper<ConfigurableFanSetting>.Create));
            groupSettingCollection.Init(ReadProfile(GroupSettingsKey, ListHelper<GroupSetting>.Create));
            ledStripGroupSettingsCollection.Init(ReadProfile(LedStripGroupSettingsKey, ListHelper<LedStripGroupSettings>.Create));
            liquidCoolerSettingsCollection.Init(ReadProfile(LiquidCoolerSettingsCollectionKey, ListHelper<LiquidCoolerSettings>.Create));
            notificationSettingsCollection.Init(ReadProfile(NotificaitonSettingsKey, ListHelper<SensorNotificationData>.Create));
            ocpSettingsCollection.Init(ReadProfile(OCPSettingsKey, ListHelper<PSUOCPSettings>.Create));
            dramLedRgbSettingCollection.Init(ReadProfile(DramLedRgbSyncSetSettingsKey, ListHelper<DramLedRgbSyncSetSettings>.Create));
            dramLedSettingCollection.Init(ReadProfile(DramLedSyncSetSettingsKey, ListHelper<DramLedSyncSetSettings>.Create));
        }

        /// <summary>
        /// The default provider is optional. Without one, a missing key yields default(T), for
        /// example null for currentProfile.
        /// </summary>
        protected T ReadGeneral<T>(string key, Func<T> defaultValueProvider = null)
        {
            var result = ReadValue<T>(null, key, defaultValueProvider);

            // Stored lists can hold null items, and removing them keeps the getters' lambdas from
            // calling Sensor or Id on a null entry.
            if (result is System.Collections.IList)
            {
                RemoveListNulls((System.Collections.IList)result);
            }

            return result;
        }

        /// <summary>
        /// Same as ReadGeneral, but it reads from the store of the profile whose id is in
        /// CurrentProfile.
        /// </summary>
        protected T ReadProfile<T>(string key, Func<T> defaultValueProvider)
        {
            var result = ReadValue(CurrentProfile, key, defaultValueProvider);

            if (result is System.Collections.IList)
            {
                RemoveListNulls((System.Collections.IList)result);
            }

            return result;
        }

        /// <summary>
        /// Fetches the store for guid and reads key. The provider is used only when the result
        /// equals default(T), so a stored empty list is kept as it is. For a value type, a stored
        /// default such as false would also be replaced by the provider's value.
        /// </summary>
        protected T ReadValue<T>(string guid, string key, Func<T> defaultValueProvider)
        {
            var result = storeFactory.GetProfileStore(guid).Get<T>(key);

            if (defaultValueProvider != null)
            {
                if (EqualityComparer<T>.Default.Equals(result, default(T)))
                {
                    return defaultValueProvider();
                }
            }

            return result;
        }

        /// <summary>
        /// Walks backward so that RemoveAt never shifts unvisited items. For [a, null, null], i=2
        /// removes one null, i=1 removes the other, and [a] is left.
        /// </summary>
        private void RemoveListNulls(System.Collections.IList list)
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i] == null)
                {
                    list.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// UpdateGeneralSettings always supplies a default StorageMonitoringSettings, so this reads
        /// a non-null cached object once Update has run.
        /// </summary>
        public bool DisableStorageMonitoring()
        {
            return storageMonitoring.DisableStorageMonitoring;
        }
    }

    /// <summary>
    /// A list wrapper where every member takes the same lock. Callers therefore see either the
    /// whole old list or the whole new one across Init.
    /// </summary>
    public class SettingsList<T>
    {
        private readonly object locker = new object();
        /// <summary>
        /// Not readonly because Init replaces the whole list instead of clearing it.
        /// </summary>
        private List<T> list = new List<T>();

        public int Count
        {
            get
            {
                lock(locker)
                {
                    return list.Count;
                }
            }
        }

        /// <summary>
        /// Copies the given items into a new list, so later changes to the source do not reach the
        /// cache.
        /// </summary>
        public void Init(IEnumerable<T> initCollection)
        {
            lock(locker)
            {
                list = new List<T>(initCollection);
            }
        }

        /// <summary>
        /// The predicate runs while the lock is held, so it should not call back into this
        /// SettingsList.
        /// </summary>
        public T FirstOrDefault(Func<T, bool> predicate)
        {
            lock (locker)
            {
                return list.FirstOrDefault(predicate);
            }
        }

        /// <summary>
        /// Returns a copy made under the lock, which is safe to enumerate while another thread
        /// calls Init or AddOrUpdate.
        /// </summary>
        public List<T> AsList()
        {
            lock (locker)
            {
                return new List<T>(list);
            }
        }

        public void RemoveAll(Predicate<T> predicate)
        {
            lock(locker)
            {
                list.RemoveAll(predicate);
            }
        }

        /// <summary>
        /// Replaces only the first item the comparer matches, or appends if none matches. For [a,
        /// b] with the comparer matching b, the result is [a, item].
        /// </summary>
        public void AddOrUpdate(T item, Predicate<T> comparer)
        {
            lock(locker)
            {
                int index = list.FindIndex(comparer);
                if (index < 0)
                {
                    list.Add(item);
                }
                else
                {
                    list[index] = item;
                }
            }
        }
    }
}
