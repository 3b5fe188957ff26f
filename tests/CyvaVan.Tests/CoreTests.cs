/*
 * Tests the desktop client's core through a Ninject kernel composed the way its host composes it.
 * The service link is an in-memory ServiceLink: tests push data and alerts onto its Subjects, and
 * its lists and counter record the calls the core makes back. xUnit makes a new instance for each
 * test, so each test has its own temp folder; within a test, a second Compose reads the settings
 * files the first kernel wrote. The update tests point FileDownloader.BaseAddress at a local
 * HttpListener that answers from a dictionary of file names. Dispose removes the folder and a
 * firmware zip from the firmware update folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reactive.Subjects;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.Ixsavo;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Ixsavo;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Core;
using CyvaVan.Core.Data;
using CyvaVan.Core.Services;
using CyvaVan.Core.Services.Update;
using CyvaVan.Core.Services.Update.Devices;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels;
using CyvaVan.Core.ViewModels.IxsavoPSU;
using CyvaVan.Core.ViewModels.ModalDialog;
using CyvaVan.Core.ViewModels.ProDevices;
using CyvaVan.Core.ViewModels.Sensors.Fans;
using Ninject;
using Xunit;

namespace CyvaVan.Tests
{
    /// <summary>
    /// The desktop client's core (001) as its host composes it: Bootstrapper's kernel plus the
    /// host's bindings, with the link to the service doubled and the settings in the test's folder.
    /// </summary>
    public class CoreTests : IDisposable
    {
        /// <summary>The service end of the SignalR link: streams the test pushes, calls it records.</summary>
        private class ServiceLink : IServiceApi
        {
            /// <summary>
            /// Data returns this subject, so each OnNext the test makes here reaches whatever the
            /// core subscribed to Data, as if the service had sent it.
            /// </summary>
            public readonly Subject<DeviceCommunicationData> DataSource = new Subject<DeviceCommunicationData>();
            /// <summary>
            /// AlertSensors returns this subject; a sensor instance pushed here reaches the core as
            /// an alert raised by the service.
            /// </summary>
            public readonly Subject<SensorInstance> Alerts = new Subject<SensorInstance>();
            /// <summary>
            /// Holds every SendControlData call in order; the firmware tests expect exactly one
            /// request here, or none.
            /// </summary>
            public readonly List<DeviceCommunicationData> Sent = new List<DeviceCommunicationData>();
            /// <summary>
            /// Holds the profile keys passed to ResetAlertState, so tests can check which profile's
            /// alerts were reset and how often.
            /// </summary>
            public readonly List<string> AlertResets = new List<string>();
            /// <summary>
            /// Counts SettingsChanged calls; the settings test changes two properties and expects
            /// at least two notifications, allowing extra ones.
            /// </summary>
            public int SettingsChangedCount;

            /// <summary>
            /// Nothing pushes onto these subjects, so these streams never emit during the tests.
            /// </summary>
            public IObservable<DeviceChangedEventArgs> DeviceChanged { get; } = new Subject<DeviceChangedEventArgs>();
            public IObservable<DeviceCommunicationData> Data => DataSource;
            public IObservable<DeviceCommunicationData> LedColorReceived { get; } = new Subject<DeviceCommunicationData>();
            public IObservable<SensorInstance> AlertSensors => Alerts;
            public IObservable<string> FileToRun { get; } = new Subject<string>();
            public IObservable<string> MessageToShow { get; } = new Subject<string>();
            public IObservable<object> DeviceDataQueryRequests { get; } = new Subject<object>();
            public IObservable<string[]> DeviceSharingSettingsChanged { get; } = new Subject<string[]>();
            /// <summary>
            /// Returns an already completed task, so a caller awaiting the send continues at once,
            /// after the call has been recorded.
            /// </summary>
            public Task SendControlData(DeviceCommunicationData data) { Sent.Add(data); return Task.CompletedTask; }
            public Task ResetAlertState(string profileKey) { AlertResets.Add(profileKey); return Task.CompletedTask; }
            public Task ShutdownService() => Task.CompletedTask;
            public Task DebugLoggingChanged() => Task.CompletedTask;
            public Task SettingsChanged() { SettingsChangedCount++; return Task.CompletedTask; }
            public Task SendClientDeviceQueryData(DeviceCommunicationData[] data) => Task.CompletedTask;
            public void Disconnect() { }
        }

        /// <summary>The host's strings come from its resources; here the key stands for the text.</summary>
        private class KeyStrings : IStringProvider
        {
            /// <summary>
            /// A null key gives null; any other key gives its own ToString, so view models show the
            /// key itself as their text.
            /// </summary>
            public string GetString(object key) => key?.ToString();
        }

        /// <summary>ChartSeriesMonitor ticks on the WPF host's dispatcher, which Mono lacks; the test holds the charts.</summary>
        private class HeldCharts : IChartsService
        {
            /// <summary>
            /// Both methods do nothing, so no registered chart is ever ticked during a test.
            /// </summary>
            public void Register(IChartDataAggregator chart) { }

            public void Unregister(IChartDataAggregator chart) { }
        }

        /// <summary>
        /// Sends the settings files into the test folder by keeping only the file name of the path
        /// it is given; for example, a path ending in app.config becomes that folder plus
        /// app.config.
        /// </summary>
        private class FolderSettingsCollection : AppSettingsCollection, ISettingsCollection
        {
            private readonly string folder;

            public FolderSettingsCollection(string folder) { this.folder = folder; }

            /// <summary>
            /// Only calls made through ISettingsCollection are redirected; the base Initialize then
            /// gets the combined path.
            /// </summary>
            bool ISettingsCollection.Initialize(string configPath) => Initialize(Path.Combine(folder, Path.GetFileName(configPath)));
        }

        private readonly ServiceLink link = new ServiceLink();
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so each test instance has its own
        /// folder name; the folder exists only once a test or the settings store creates it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cyvavan-core-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Directory.Delete throws on a missing folder, and a test that writes nothing may
            // never create one.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }

            // The firmware tests use this zip name. File.Delete does nothing when the file is
            // absent, so this runs safely after every test.
            File.Delete(Path.Combine(CyvaVan.Common.Shared.Utils.UtilFunctions.GetFirmwareUpdateFolderPath(), "CommanderPRO-1.2.zip"));
        }

        private IKernel Compose(ServiceLink serviceLink)
        {
            // Bootstrapper's bindings come first. Bind then adds the link and the strings, and
            // Rebind replaces Bootstrapper's charts and settings-store bindings, so those come
            // from the test.
            var kernel = new StandardKernel();
            new Bootstrapper(kernel, true);
            kernel.Bind<IServiceApi>().ToConstant(serviceLink);
            kernel.Bind<IStringProvider>().ToConstant(new KeyStrings());
            kernel.Rebind<IChartsService>().ToConstant(new HeldCharts());
            // Both collections the factory takes are redirected into the same test folder.
            kernel.Rebind<IKeyValueStoreFactory>().ToConstant(new KeyValueStoreFactory(new FolderSettingsCollection(folder), new FolderSettingsCollection(folder)));
            return kernel;
        }

        /// <summary>
        /// Builds one data message as the service would send it for a power-supply fan-speed
        /// sensor. The value is the 8 bytes BitConverter gives for the double, so 1250 reads back
        /// as 1250.
        /// </summary>
        private static DeviceCommunicationData Ixsavo(string serial, double fanRpm) =>
            new DeviceCommunicationData(new DeviceInstance("0c06", "1b1c", serial), IxsavoPsuPathTokenParser.Instance.CreateToken(IxsavoPsuSensorType.FanRpm), BitConverter.GetBytes(fanRpm));

        [Fact]
        public void SettingsAreSavedAndReadBackAndTheServiceIsTold()
        {
            var settings = Compose(link).Get<IAppSettings>();
            settings.ClinkSettings = new ClinkSettings { IsInCelcius = false, SensorTileSize = TileSize.Large };
            settings.LoggingInterval = 5;

            // A second kernel with a new link must read the values back from the files in the
            // folder, so this shows they were written there and not only kept in memory.
            var reread = Compose(new ServiceLink()).Get<IAppSettings>();
            Assert.False(reread.ClinkSettings.IsInCelcius);
            Assert.Equal(TileSize.Large, reread.ClinkSettings.SensorTileSize);
            Assert.Equal(5, reread.LoggingInterval);
            // Checks only the link of the first kernel; the second kernel's link is a separate
            // instance.
            Assert.True(link.SettingsChangedCount >= 2);
        }

        [Fact]
        public void DevicePoolBuildsAPowerSupplyTileFromServiceData()
        {
            var kernel = Compose(link);
            var pool = kernel.Get<DeviceViewModelsPool>();
            // Here the data arrives through the link's Data stream with the home tab resolved; the
            // other tests feed the pool through ProcessServiceData directly.
            kernel.Get<HomeTabViewModel>();

            link.DataSource.OnNext(Ixsavo("pool-1", 1250));

            // The inner Single requires exactly one device in the pool, and IsType requires it to
            // be the power-supply view model; its fan shows the 1250 carried in the message.
            var psu = Assert.IsType<IxsavoPsuViewModel>(Assert.Single(pool.Devices));
            Assert.Equal(1250, psu.Fan.Value);

            // A devices collection publishes each device it takes.
            var collection = new CyvaVanDevicesCollection<DeviceViewModelBase>();
            var published = new List<DeviceViewModelBase>();
            collection.OnData.Subscribe(published.Add);
            collection.Add(psu);
            Assert.Same(psu, Assert.Single(published));
        }

        [Fact]
        public void ProfileServiceCreatesSwitchesAndRemovesAProfile()
        {
            var kernel = Compose(link);
            var settings = kernel.Get<IAppSettings>();
            kernel.Get<ProfileService>();
            // Subscribed before the profile is saved and switched, so the list shows every change
            // from that point on.
            var switched = new List<string>();
            settings.ProfileChange.Subscribe(switched.Add);

            settings.SaveProfileSettings(new ProfileSettings { Id = "mine", Title = "Mine", Type = ProfileType.Custom, BaseType = ProfileType.Quiet });
            settings.CurrentProfile = "mine";

            // Switching to "mine" produced exactly one change event and one alert reset for that
            // profile through the link.
            Assert.Equal(new[] { "mine" }, switched);
            Assert.Equal(new[] { "mine" }, link.AlertResets);
            // A new kernel reads "mine" back as the current profile from the settings files.
            Assert.Equal("mine", Compose(new ServiceLink()).Get<IAppSettings>().CurrentProfile);

            // Switches to the built-in Balanced profile first, so the profile being removed is not
            // the current one.
            settings.CurrentProfile = settings.GetProfiles().First(p => p.Type == ProfileType.Balanced).Id;
            settings.RemoveProfile("mine");
            Assert.Null(settings.GetProfiles().FirstOrDefault(p => p.Id == "mine"));
        }

        [Fact]
        public void AlertFromTheServiceIsRaisedAndReset()
        {
            var kernel = Compose(link);
            // The alert service is resolved before the pool is fed, and its states are subscribed
            // to only after the fan exists.
            var alerts = kernel.Get<AlertStateService>();
            var pool = kernel.Get<DeviceViewModelsPool>();
            pool.ProcessServiceData(Ixsavo("alert-1", 900));
            // The cast to FanSpeedSensorViewModel gives access to IsInAlertState and to the
            // instance key that the alert carries.
            var fan = (FanSpeedSensorViewModel)((IxsavoPsuViewModel)pool.Devices.Single()).Fan;
            var states = new List<AlertStateService.ApplicationState>();
            alerts.StateObservable.Subscribe(states.Add);

            // The alert names the sensor by its instance key. The fan and the reset tile both
            // switch into their alert state.
            link.Alerts.OnNext(fan.InstanceKey);
            Assert.True(fan.IsInAlertState);
            Assert.True(alerts.ResetAlertStateTile.IsAlertStateOn);

            alerts.RestoreNormalState();
            Assert.False(fan.IsInAlertState);
            Assert.False(alerts.ResetAlertStateTile.IsAlertStateOn);
            // Only the return to Normal appears among the states seen since subscribing; raising
            // the alert added no entry.
            Assert.Equal(new List<AlertStateService.ApplicationState> { AlertStateService.ApplicationState.Normal }, states);
            // Restoring the normal state sent exactly one reset through the link, keyed by the
            // current profile.
            Assert.Equal(kernel.Get<IAppSettings>().CurrentProfile, link.AlertResets.Single());
        }

        [Fact]
        public void GraphedSensorsAreLoggedToTheSettingsFile()
        {
            var kernel = Compose(link);
            var pool = kernel.Get<DeviceViewModelsPool>();
            pool.ProcessServiceData(Ixsavo("log-1", 1400));
            var fan = ((IxsavoPsuViewModel)pool.Devices.Single()).Fan;
            var settings = kernel.Get<IAppSettings>();
            // The log file goes inside the test folder, so the folder is created first; Dispose
            // removes it together with the log.
            Directory.CreateDirectory(folder);
            settings.LogFilePath = Path.Combine(folder, "sensors.csv");
            // GraphingSensors picks which sensors become columns, matched by unique id; the title
            // becomes the column heading.
            settings.GraphingSensors = new List<SensorSettingsForLogging> { new SensorSettingsForLogging { UniqueId = fan.GetUniqueIdentifier(), Title = fan.Name } };

            var logging = kernel.Get<ILoggingService>();
            logging.TurnOn();
            // Gives the logging service time to write the header and at least one row before it is
            // turned off.
            Thread.Sleep(300);
            logging.TurnOff();

            var lines = File.ReadAllLines(settings.LogFilePath);
            // The first line is the header "Time," followed by the quoted sensor name; the second
            // line is a row ending in the fan value 1400.
            Assert.Equal($"Time,\"{fan.Name}\"", lines[0]);
            Assert.EndsWith(",1400", lines[1]);
        }

        /// <summary>A local HTTP server standing for the update server; answers GETs from a file table.</summary>
        private static string Serve(Dictionary<string, string> files, CancellationToken stop)
        {
            // Random.Next(2000) gives 0 to 1999, so the port is between 18000 and 19999; picking
            // it at random makes a clash with another run less likely.
            var port = 18000 + new Random().Next(2000);
            var prefix = $"http://localhost:{port}/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            // Cancelling the token stops the listener. GetContext then throws, the catch below
            // returns, and the loop ends.
            stop.Register(listener.Stop);
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch { return; }
                    // The path without its leading slash is the key; for example, "/Update.txt"
                    // looks up "Update.txt".
                    var name = context.Request.Url.AbsolutePath.TrimStart('/');
                    // A name not in the table gets a 404 status with an empty body.
                    context.Response.StatusCode = files.ContainsKey(name) ? 200 : 404;
                    var body = Encoding.UTF8.GetBytes(files.ContainsKey(name) ? files[name] : string.Empty);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            // The prefix ends in a slash, so a file name appended to it forms the request URL.
            return prefix;
        }

        [Fact]
        public async Task SoftwareUpdateServiceFindsANewerVersion()
        {
            using (var stop = new CancellationTokenSource())
            {
                // Serves a version the test expects the client to treat as newer than its own.
                FileDownloader.BaseAddress = Serve(new Dictionary<string, string> { ["Update.txt"] = "99.1.0.0" }, stop.Token);
                var updates = Compose(link).Get<SoftwareUpdateService>();

                await updates.CheckLatestVersion();

                // Checking the version sets Status to Available and LatestVersion to the parsed
                // 99.1.0.0.
                Assert.Equal(SoftwareUpdateStatus.Available, updates.Status);
                Assert.Equal(new Version(99, 1, 0, 0), updates.LatestVersion);
            }
        }

        /// <summary>
        /// Makes a pool from a new kernel over the same link and feeds it a bootloader-version
        /// message, so the pool holds one bootloader device. It then returns that device's update
        /// strategy, wired to report statuses and progress into the given lists.
        /// </summary>
        private DeviceUpdateStrategyBase BootloaderStrategy(List<DeviceUpdateStatus> statuses, List<int> progress, out BaseProFanBootloaderDeviceViewModel bootloader)
        {
            var pool = Compose(link).Get<DeviceViewModelsPool>();
            // The serial includes a new GUID, so each call creates a device that no earlier call
            // created.
            pool.ProcessServiceData(new DeviceCommunicationData(new DeviceInstance("0c11", "1b1c", "boot-" + Guid.NewGuid().ToString("N")), ProDevicePathTokenParser.Instance.CreateToken(ProDeviceSensorType.BootloaderVersion), ByteDataSerializer.ConvertToBytes("0.4")));
            bootloader = (BaseProFanBootloaderDeviceViewModel)pool.Devices.Single();
            // Passing statuses.Add and progress.Add as callbacks means every report lands in the
            // lists in the order it was made.
            return new DeviceUpdateStrategyFactory(pool, CancellationToken.None).GetStrategy(new DeviceDevicesItemViewModel(bootloader), statuses.Add, progress.Add);
        }

        [Fact]
        public async Task FirmwareUpdateFlashesTheBootloaderAndReportsProgress()
        {
            var statuses = new List<DeviceUpdateStatus>();
            var progress = new List<int>();
            var strategy = BootloaderStrategy(statuses, progress, out var bootloader);
            var file = Path.Combine(folder, "CommanderPRO-1.2.zip");
            Directory.CreateDirectory(folder);
            // A local three-byte image; giving Update a path makes the strategy use this file
            // instead of downloading one.
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });

            await strategy.Update(file);
            // The update sends exactly one control request. It targets the bootloader and carries
            // the image path as a string.
            var request = link.Sent.Single();
            Assert.Equal(bootloader.InstanceKey, request.DeviceInfo);
            Assert.EndsWith("CommanderPRO-1.2.zip", ByteDataDeserializer.ConvertStringFromBytes(request.Data));
            // The progress percentages arrive as ordinary data on the bootloader's instance key,
            // as the service would send them.
            foreach (var percent in new[] { 40, 100 })
            {
                link.DataSource.OnNext(new DeviceCommunicationData(bootloader.InstanceKey, ProDevicePathTokenParser.Instance.CreateToken(ProDeviceFirmwareUpdateProgressType.Percents), ByteDataSerializer.ConvertToBytes(percent)));
            }

            // Each pushed percentage is reported unchanged and in order.
            Assert.Equal(new List<int> { 40, 100 }, progress);
            // The full sequence of statuses, from Downloading to WaitingForDevice, after the last
            // progress message.
            Assert.Equal(new List<DeviceUpdateStatus> { DeviceUpdateStatus.Downloading, DeviceUpdateStatus.DownloadCompleted, DeviceUpdateStatus.BootingDevice, DeviceUpdateStatus.BootCompleted, DeviceUpdateStatus.Updating, DeviceUpdateStatus.WaitingForDevice }, statuses);
        }

        [Fact]
        public async Task FirmwareFromAnUnverifiedServerIsRefused()
        {
            using (var stop = new CancellationTokenSource())
            {
                // Serves both the version file and a zip under the names the strategy requests.
                FileDownloader.BaseAddress = Serve(new Dictionary<string, string> { ["CommanderPROUpdate.txt"] = "1.2", ["CommanderPRO-1.2.zip"] = "zip" }, stop.Token);
                var statuses = new List<DeviceUpdateStatus>();
                var strategy = BootloaderStrategy(statuses, new List<int>(), out _);

                // With a null path, the strategy fetches the image itself from
                // FileDownloader.BaseAddress.
                await strategy.Update(null);

                // From this server the statuses stop at DownloadFailed, and nothing is sent to the
                // link.
                Assert.Equal(new List<DeviceUpdateStatus> { DeviceUpdateStatus.Downloading, DeviceUpdateStatus.DownloadFailed }, statuses);
                Assert.Empty(link.Sent);
            }
        }
    }
}
