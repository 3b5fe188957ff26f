/*
 * Exposes the appSettings section of one XML config file as a string dictionary, guarding every
 * access with a machine-wide named lock. Initialize must succeed first: it creates the file if
 * needed, points the ExeConfigurationFileMap at it and loads a Configuration snapshot into config.
 * Reads use that snapshot as last loaded, while each write reloads the file, changes the snapshot
 * and saves. The lock cannot be taken twice by one holder, so composite members call the locked
 * members one after another rather than nesting them.
 */
using CyvaVan.Common.Shared.Utils;
using NLog;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Text;

namespace CyvaVan.Common.Shared.Settings
{
    /// <summary>
    /// Wraps ConfigurationManager class which is not thread safe by default.
    /// Settings are read and written by calling Save function on configuration object.
    /// </summary>
    public class AppSettingsCollection : ISettingsCollection
    {
        /// <summary>
        /// Set by InitializeSettingsSection; every member other than Initialize needs map and
        /// config loaded first.
        /// </summary>
        private ExeConfigurationFileMap map;
        /// <summary>
        /// In-memory snapshot of the file, replaced on every UpdateConfig; readers see it as of the
        /// last reload.
        /// </summary>
        private Configuration config;
        /// <summary>
        /// Locks for a case when more than 1 processes/threads are accessing the configuration file.
        /// </summary>
        private static GlobalReaderWriterLock namedLock = new GlobalReaderWriterLock("{3B8518B9-FFF8-4E99-85AA-25F0F2C9F606}");

        #region ISettingsCollection members

        /// <summary>
        /// Returns a List copy, so later changes to the settings do not alter it.
        /// </summary>
        public System.Collections.Generic.ICollection<string> Keys
        {
            get
            {
                using (namedLock.AcquireLock())
                {
                    return config.AppSettings.Settings.AllKeys.ToList();
                }
            }
        }

        /// <summary>
        /// Built through GetPairs, so values come in the same order as AllKeys.
        /// </summary>
        public System.Collections.Generic.ICollection<string> Values
        {
            get { return GetPairs().Select(pair => pair.Value).ToList(); }
        }

        public int Count
        {
            get 
            {
                using (namedLock.AcquireLock())
                {
                    return config.AppSettings.Settings.Count;
                }
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public string this[string key]
        {
            get
            {
                using (namedLock.AcquireLock())
                {
                    // Does not reload, so a value another process saved since the last reload is
                    // not seen here.
                    return config.AppSettings.Settings[key].Value;
                }
            }
            set
            {
                using (namedLock.AcquireLock())
                {
                    // Reload first so the snapshot being saved includes changes other writers made
                    // since the last load.
                    UpdateConfig();
                    // The key must already exist; AppSettingsStore.SetValue checks ContainsKey and
                    // uses Add for new keys.
                    config.AppSettings.Settings[key].Value = value;
                    config.Save();
                }
            }
        }

        public void Add(string key, string value)
        {
            using (namedLock.AcquireLock())
            {
                UpdateConfig();
                config.AppSettings.Settings.Add(key, value);
                config.Save();
            }
        }

        public bool ContainsKey(string key)
        {
            using (namedLock.AcquireLock())
            {
                return config.AppSettings.Settings.AllKeys.Contains(key);
            }
        }

        public bool Remove(string key)
        {
            // ContainsKey takes and releases the lock before this block takes it again, and it
            // checks the snapshot from before the reload below.
            if (ContainsKey(key))
            {
                using (namedLock.AcquireLock())
                {
                    // Like the setter and Add, this reloads the snapshot before removing.
                    UpdateConfig();
                    config.AppSettings.Settings.Remove(key);
                    config.Save();
                }
                return true;
            }
            return false;
        }

        public bool TryGetValue(string key, out string value)
        {
            using (namedLock.AcquireLock())
            {
                // A missing key gives a null element, reported as false with value null.
                var element = config.AppSettings.Settings[key];
                value = element != null ? element.Value : null;
                return element != null;
            }
        }

        public void Add(KeyValuePair<string, string> item)
        {
            Add(item.Key, item.Value);
        }

        public void Clear()
        {
            using (namedLock.AcquireLock())
            {
                UpdateConfig();
                config.AppSettings.Settings.Clear();
                config.Save();
            }
        }

        public bool Contains(KeyValuePair<string, string> item)
        {
            string value;
            // Matches only when the key exists and its value equals item.Value by ordinal string
            // comparison.
            return TryGetValue(item.Key, out value) && value == item.Value;
        }

        public void CopyTo(KeyValuePair<string, string>[] array, int arrayIndex)
        {
            // Copies a snapshot list, so out-of-range array errors come from List.CopyTo.
            GetPairs().CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<string, string> item)
        {
            // Removes only when the stored value matches; Contains and Remove each take the lock
            // separately.
            return Contains(item) && Remove(item.Key);
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return GetPairs().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns true once the file exists and its appSettings section loads. Example: for a
        /// missing path the template is written and loaded; for an existing file that fails to
        /// load, the file is overwritten with the empty template, dropping its earlier settings,
        /// and loaded again; false if the write or the second load fails.
        /// </summary>
        public bool Initialize(string configPath)
        {
            if (!File.Exists(configPath))
            {
                var isInitialized = InitializeConfigFile(configPath);
                if (!isInitialized)
                {
                    return false;
                }
            }

            var isSettingsSectionInitialized = InitializeSettingsSection(configPath);
            if(isSettingsSectionInitialized)
            {
                return true;
            }
            else
            {
                var isInitialized = InitializeConfigFile(configPath);
                return isInitialized && InitializeSettingsSection(configPath);
            }          
        }

        /// <summary>
        /// Creates the folder (no error if it exists), calls
        /// UtilFunctions.SetDirectoryAllAccessRule on it and writes an empty appSettings document
        /// with a UTF-8 byte order mark, replacing any existing file; any exception becomes false.
        /// </summary>
        private static bool InitializeConfigFile(string configPath)
        {
            try
            {
                using (namedLock.AcquireLock())
                {
                    var folder = Path.GetDirectoryName(configPath);

                    Directory.CreateDirectory(folder);

                    UtilFunctions.SetDirectoryAllAccessRule(folder);

                    File.WriteAllText(configPath, String.Join(Environment.NewLine, new string[] {
                                                                "<?xml version=\"1.0\" encoding=\"utf-8\"?>",
                                                                "<configuration>",
                                                                    "<appSettings>",
                                                                    "</appSettings>",
                                                                "</configuration>" }), new UTF8Encoding(true));
                }
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        private bool InitializeSettingsSection(string configPath)
        {
            using (namedLock.AcquireLock())
            {
                // All three file names point at configPath, so ConfigurationUserLevel.None in
                // UpdateConfig opens exactly this file.
                map = new ExeConfigurationFileMap
                {
                    ExeConfigFilename = configPath,
                    LocalUserConfigFilename = configPath,
                    RoamingUserConfigFilename = configPath
                };

                // Load errors such as malformed XML become false, which lets Initialize rewrite
                // the file.
                try
                {
                    UpdateConfig();
                
                    return config.AppSettings.Settings != null;
                }
                catch(Exception ex) 
                {
                    return false;                
                }
            }
        }

        private void UpdateConfig()
        {
            // Does not lock by itself; its callers hold namedLock around it.
            config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);            
        }

        /// <summary>
        /// Locked reload for outside callers; AppSettingsStore.UpdateConfig reaches it through
        /// ISettingsCollection.
        /// </summary>
        public void UpdateConfigExt()
        {
            using (namedLock.AcquireLock())
            {
                UpdateConfig();
            }
        }

        /// <summary>
        /// Builds pairs in AllKeys order from the snapshot under one lock; Values, CopyTo and
        /// enumeration therefore see a copy, not live data.
        /// </summary>
        private List<KeyValuePair<string, string>> GetPairs()
        {
            using (namedLock.AcquireLock())
            {
                var settings = config.AppSettings.Settings;
                return settings.AllKeys
                    .Select(key => new KeyValuePair<string, string>(key, settings[key].Value))
                    .ToList();
            }
        }
        #endregion
    }
}
