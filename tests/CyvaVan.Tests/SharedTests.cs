/*
 * Tests two shared pieces. PSUCommunicationDataHelper turns a power-supply fan setting into
 * controller messages. The settings store is built from AppSettingsCollection,
 * KeyValueStoreFactory and ReadableSettings. The settings tests work in a new temporary folder and
 * create fresh store objects after saving, so values are read back from the files. They delete the
 * folder in finally, even when an assertion fails. FolderSettingsCollection points the config file
 * at that folder.
 */
using System;
using System.IO;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit;
using CyvaVan.Common.Shared.DataSerialization.PowerSupplyUnit;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using Xunit;

namespace CyvaVan.Tests
{
    public class SharedTests
    {
        /// <summary>
        /// Every setting uses the same device instance and a sensor named Fan; only mode and
        /// percentage vary.
        /// </summary>
        private static ConfigurableFanSetting FanSetting(ConfigurableFanMode mode, int percentage)
        {
            var device = new DeviceInstance("1c05", "1b1c", "PSU-1");
            return new ConfigurableFanSetting { Sensor = new SensorInstance(device, "Fan"), FanMode = mode, Percentage = percentage };
        }

        [Fact]
        public void PsuFanSettingReadsBackThroughItsTokenParser()
        {
            // Fixed at 60 yields two messages in order: the mode set to the native Manual mode,
            // then a power of 60.
            var data = PSUCommunicationDataHelper.CreatePowerSupplyUnitFanCommunicationDataFromSettings(FanSetting(ConfigurableFanMode.FanModeFixed, 60)).ToArray();
            var parser = PowerSupplyUnitPathTokenParser.Instance;

            Assert.Equal(2, data.Length);
            Assert.Equal(PowerSupplyUnitControllerType.FanMode, parser.GetEnumValue<PowerSupplyUnitControllerType>(data[0].DevicePathToken));
            Assert.Equal((byte)PowerSupplyUnitNativeFanModeType.Manual, data[0].Data[0]);
            Assert.Equal(PowerSupplyUnitControllerType.FanPower, parser.GetEnumValue<PowerSupplyUnitControllerType>(data[1].DevicePathToken));
            Assert.Equal(new byte[] { 60 }, data[1].Data);
        }

        [Fact]
        public void PsuFanModesSendTheirPowerOrNone()
        {
            // Max still sends a power of 100, ignoring the 60 given. Default sends only the native
            // Normal mode, with no power message.
            var max = PSUCommunicationDataHelper.CreatePowerSupplyUnitFanCommunicationDataFromSettings(FanSetting(ConfigurableFanMode.FanModeMax, 60)).ToArray();
            var auto = PSUCommunicationDataHelper.CreatePowerSupplyUnitFanCommunicationDataFromSettings(FanSetting(ConfigurableFanMode.FanModeDefault, 60)).ToArray();

            Assert.Equal(new byte[] { 100 }, max[1].Data);
            Assert.Single(auto);
            Assert.Equal((byte)PowerSupplyUnitNativeFanModeType.Normal, auto[0].Data[0]);
            // ToArray inside the lambda enumerates the result, so an ArgumentException raised
            // during enumeration is caught too. Quiet is refused this way.
            Assert.Throws<ArgumentException>(() => PSUCommunicationDataHelper.CreatePowerSupplyUnitFanCommunicationDataFromSettings(FanSetting(ConfigurableFanMode.FanModeQuiet, 60)).ToArray());
        }

        /// <summary>Keeps the settings files in the test's own folder.</summary>
        private class FolderSettingsCollection : AppSettingsCollection, ISettingsCollection
        {
            private readonly string folder;

            public FolderSettingsCollection(string folder)
            {
                this.folder = folder;
            }

            /// <summary>
            /// Reimplements the interface method so calls through ISettingsCollection keep only the
            /// file name of the path given. A path ending in CLink4App.config becomes that name
            /// inside folder.
            /// </summary>
            bool ISettingsCollection.Initialize(string configPath)
            {
                return Initialize(Path.Combine(folder, Path.GetFileName(configPath)));
            }
        }

        [Fact]
        public void SettingsStoreSavesAndReadsAProfile()
        {
            var folder = Path.Combine(Path.GetTempPath(), "cyvavan-settings-" + Guid.NewGuid().ToString("N"));
            try
            {
                var factory = new KeyValueStoreFactory(new FolderSettingsCollection(folder), new FolderSettingsCollection(folder));
                var settings = new ReadableSettings(factory);

                // On an empty folder the store yields the three default profiles and writes
                // CLink4App.config, as the next two assertions check.
                var profiles = settings.GetProfiles();
                Assert.Equal(new[] { ProfileType.Performance, ProfileType.Balanced, ProfileType.Quiet }, profiles.OrderBy(p => p.Order).Select(p => p.Type).ToArray());
                Assert.True(File.Exists(Path.Combine(folder, "CLink4App.config")));

                var store = factory.GetGeneralStore();
                profiles.Add(new ProfileSettings { Id = "mine", Title = "Mine", Type = ProfileType.Custom, BaseType = ProfileType.Quiet });
                store.Set("Profiles", profiles);
                // UpdateConfig writes the store out, and the new store below relies on this.
                store.UpdateConfig();

                // New factory and collections make the profile come back from the files, not from
                // objects already in memory.
                var reread = new ReadableSettings(new KeyValueStoreFactory(new FolderSettingsCollection(folder), new FolderSettingsCollection(folder)));
                var mine = reread.GetProfileSetting("mine");
                Assert.Equal("Mine", mine.Title);
                Assert.Equal(ProfileType.Quiet, mine.BaseType);
                // Three defaults plus the custom profile.
                Assert.Equal(4, reread.GetProfiles().Count);
            }
            finally
            {
                // Recursive delete in finally removes the folder and its files whether or not the
                // assertions passed.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void RemovingAKeyKeepsWhatAnotherStoreSavedSince()
        {
            var folder = Path.Combine(Path.GetTempPath(), "cyvavan-settings-" + Guid.NewGuid().ToString("N"));
            var path = Path.Combine(folder, "CLink4App.config");
            try
            {
                // Two collections open the same file. "new" is added through first after second
                // has loaded, so second's view does not include it.
                var first = new AppSettingsCollection();
                first.Initialize(path);
                first.Add("old", "1");
                var second = new AppSettingsCollection();
                second.Initialize(path);
                first.Add("new", "2");

                // Second removes a key, and the file must still keep "new", which second never
                // saw.
                second.Remove("old");

                // A third collection reads the file as it now stands on disk.
                var reread = new AppSettingsCollection();
                reread.Initialize(path);
                Assert.True(reread.ContainsKey("new"));
                Assert.False(reread.ContainsKey("old"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
