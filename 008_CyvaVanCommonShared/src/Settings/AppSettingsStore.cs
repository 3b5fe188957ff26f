/*
 * Stores typed values in an ISettingsCollection as Base64 text of their UTF-8 XML serialization.
 * The constructor initializes the collection against a file in the local folder and falls back to
 * an in-memory collection, which keeps nothing after exit, when that fails. Set serializes and
 * writes only when the encoded text changed, and a null value removes the key; Get decodes and
 * returns default(T) for a missing or empty entry.
 */
using CyvaVan.Common.Shared.Utils;
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace CyvaVan.Common.Shared.Settings
{
    public class AppSettingsStore : IKeyValueStore
    {

        /// <summary>
        /// Used when no fileName is given; KeyValueStoreFactory passes the guid plus ".config" for
        /// profiles.
        /// </summary>
        private const string GeneralConfigFileName = "CLink4App.config";

        private static readonly string LocalFolderPath = UtilFunctions.GetLocalFolderPath();

        private readonly ISettingsCollection settings;

        /// <summary>
        /// Makes the compare-then-write in Set one step for this store instance.
        /// </summary>
        protected readonly object locker = new object();

        public AppSettingsStore(ISettingsCollection settingsCollection, string fileName = null)
        {
            if (settingsCollection.Initialize(Path.Combine(LocalFolderPath, fileName ?? GeneralConfigFileName)))
            {
                this.settings = settingsCollection;
            }
            else
            {
                settings = new InMemorySettingsCollection();
            }
        }
                
        public T Get<T>(string key)
        {
            string value = GetValue(key);

            if (String.IsNullOrEmpty(value)) return default(T);

            // Reverses Set: Base64 to UTF-8 bytes to XML text.
            string xml = Encoding.UTF8.GetString(Convert.FromBase64String(value));
            return Deserialize<T>(xml);
        }

        public void Set<T>(string key, T value)
        {
            var serializedValue = String.Empty;

            if (value != null)
            {
                var xml = Serialize<T>(value);
                serializedValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(xml));
            }

            lock (locker)
            {
                // Skips the write, and the file save it triggers, when the encoded value is
                // unchanged; null compares as empty, so setting null on a missing key does
                // nothing.
                if (GetValue(key) != serializedValue)
                {
                    SetValue(key, serializedValue);
                }
            }
        }

        private static string Serialize<T>(T instance)
        {
            if (instance == null) return String.Empty;

            // Uses the runtime type, so a derived instance's own properties are written.
            XmlSerializer xs = new XmlSerializer(instance.GetType());

            using (StringWriter sw = new StringWriter())
            {
                xs.Serialize(sw, instance);
                return sw.ToString();
            }
        }

        private static T Deserialize<T>(string xml)
        {
            if (String.IsNullOrEmpty(xml))
            {
                throw new InvalidOperationException("empty cannot be deserialized");
            }

            using (StringReader sr = new StringReader(xml))
            {
                XmlSerializer xs = new XmlSerializer(typeof(T));
                // DTDs are rejected and no external resources are resolved while reading.
                XmlTextReader reader = new XmlTextReader(sr)
                {
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null
                };
                return (T)xs.Deserialize(reader);
            }
        }

        private string GetValue(string key)
        {
            return settings.ContainsKey(key) ? settings[key] ?? String.Empty : String.Empty;
        }

        private void SetValue(string key, string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                settings.Remove(key);
            }
            else if (!settings.ContainsKey(key))
            {
                settings.Add(key, value);
            }
            else
            {
                settings[key] = value;
            }
        }

        public void UpdateConfig()
        {
            settings.UpdateConfigExt();
        }
    }
}
