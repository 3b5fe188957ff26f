/*
 * Runs the service inside the test process and talks to it as a client would, over the named pipe,
 * with length-prefixed UTF-8 JSON. ServiceFixture puts two Pro controllers on a HID device list,
 * starts the service through its non-public Start with its test arguments, and stops it after the
 * class's tests. ProductionServiceTests instead composes the service through Startup over the
 * machine device list. Most checks poll with WaitFor, because devices and readings arrive on the
 * service's own schedule. Broadcast listens on a second pipe connection for messages the service
 * pushes to all clients.
 */
using System;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.DevicesSharing;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.Zalvivo;
using CyvaVan.Devices.Zalvivo.Mocks;
using CyvaVan.Module.Common.HID;
using CyvaVan.Stubs.HidDevices;
using CyvaVan.DeviceCache;
using CyvaVan.LinkService.Service;
using CyvaVan.Service.Common.Interfaces;
using Newtonsoft.Json.Linq;
using Ninject;
using Xunit;

namespace CyvaVan.Tests
{
    /// <summary>
    /// The service started with its test module as Program.Main starts it in a console, and so with its
    /// LinkServer on the pipe and its device notifications (started once: the locator is static).
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public ServiceFixture()
        {
            // A Pro controller on the HID stand-in, for the requests only Pro devices take.
            var list = new StandInDeviceList();
            // Kept as a property so the LED test can read what the service wrote to this
            // controller.
            Barbuda = new StandInProDevice(BarbudaDeviceDefinition.DistinguishInfo, BarbudaDeviceDefinition.BootloaderDistinguishInfo, "SVC0C10");
            list.Add(Barbuda);
            list.Add(new StandInProDevice(LightsabersDeviceDefinition.DistinguishInfo, LightsabersDeviceDefinition.BootloaderDistinguishInfo, "SVC0C23"));
            // The list is installed before Start, so the service's HID lookups through this
            // provider see these controllers.
            HidDeviceCachedProvider.DeviceList = list;
            Service = new WindowsService();
            // Start is non-public and is reached through reflection; its arguments are those
            // Program.Main passes in a console test run.
            typeof(WindowsService).GetMethod("Start", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(Service, new object[] { new[] { "-test", "-pause", "100" } });
            // Taken from the global kernel after Start, so Dispose can stop and dispose the same
            // monitor.
            Monitor = GlobalLocator.Kernel.Get<IDevicesMonitor>();
        }

        public WindowsService Service { get; }

        public IDevicesMonitor Monitor { get; }

        public StandInProDevice Barbuda { get; }

        public void Dispose()
        {
            // The service is stopped first; the monitor it used is stopped and disposed after it.
            Service.Stop();
            Monitor.Stop();
            Monitor.Dispose();
            // The monitor read the shared-device list from the registry; the device tests after
            // these expect none.
            ((System.Collections.IDictionary)typeof(DevicesSharingService).GetField("clinkPids", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(DevicesSharingService.Instance)).Clear();
        }
    }

    // The test module's monitor polls the Platinum and Asetek stand-ins too, so it shares their collection.
    [Collection("SiUSBXp")]
    public class ServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture fixture;

        public ServiceTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Opens a new pipe connection for each call and writes a 4-byte length, in BitConverter's
        /// byte order, followed by the JSON. The request number 7 comes back in the reply.
        /// </summary>
        internal static JObject Call(string method, JToken parameters = null)
        {
            using (var pipe = new NamedPipeClientStream(".", "CLinkPipeService", PipeDirection.InOut))
            {
                // The timeout is 5000 milliseconds; if the service does not accept the connection
                // by then, Connect throws.
                pipe.Connect(5000);
                // A missing parameters argument is sent as JSON null.
                var request = new JObject { ["number"] = 7, ["method"] = method, ["parameters"] = parameters };
                var payload = Encoding.UTF8.GetBytes(request.ToString());
                pipe.Write(BitConverter.GetBytes(payload.Length), 0, 4);
                pipe.Write(payload, 0, payload.Length);
                while (true)
                {
                    // Broadcasts (they carry a method) reach every client, this one too.
                    var reply = JObject.Parse(Encoding.UTF8.GetString(Read(pipe, BitConverter.ToInt32(Read(pipe, 4), 0))));
                    // Broadcasts carry a method and are skipped; the first message without one is
                    // the reply to this call.
                    if (reply["method"] == null)
                    {
                        return reply;
                    }
                }
            }
        }

        /// <summary>
        /// A pipe Read may return fewer bytes than asked for, so this loops until count bytes have
        /// arrived. A read of 0 means the pipe closed, and the test fails.
        /// </summary>
        private static byte[] Read(PipeStream pipe, int count)
        {
            var buffer = new byte[count];
            for (int offset = 0; offset < count;)
            {
                var read = pipe.Read(buffer, offset, count - offset);
                Assert.True(read > 0, "pipe closed");
                offset += read;
            }

            return buffer;
        }

        /// <summary>
        /// Reads the value and retries up to 150 times, 100 ms apart, for about 15 seconds. It then
        /// asserts the last value passes done and returns that value.
        /// </summary>
        private static T WaitFor<T>(Func<T> get, Func<T, bool> done)
        {
            var value = get();
            for (int i = 0; i < 150 && !done(value); i++)
            {
                Thread.Sleep(100);
                value = get();
            }

            Assert.True(done(value));
            return value;
        }

        /// <summary>
        /// Listens as a second client while trigger(i) runs every half second, until the service
        /// sends the method and last() accepts it.
        /// </summary>
        private static JObject Broadcast(string method, Func<JObject, bool> last, Action<int> trigger)
        {
            // The listening connection opens before any trigger runs, so the broadcast cannot go
            // out before this client is connected.
            using (var listener = new NamedPipeClientStream(".", "CLinkPipeService", PipeDirection.InOut))
            {
                listener.Connect(5000);
                // Reads messages on a background task and skips any of another method, or any that
                // last rejects.
                var seen = System.Threading.Tasks.Task.Run(() =>
                {
                    while (true)
                    {
                        var message = JObject.Parse(Encoding.UTF8.GetString(Read(listener, BitConverter.ToInt32(Read(listener, 4), 0))));
                        if ((string)message["method"] == method && last(message))
                        {
                            return message;
                        }
                    }
                });
                // Up to 40 rounds. Each round waits 500 ms for a match and then calls trigger with
                // the round's index, so trigger(0) runs after the first half-second.
                for (int i = 0; i < 40 && !seen.Wait(500); i++)
                {
                    trigger(i);
                }

                // One more half-second wait after the rounds, so a match has about 20.5 seconds in
                // all.
                Assert.True(seen.Wait(500), method + " never came");
                return seen.Result;
            }
        }

        /// <summary>
        /// A successful reply carries an explicit JSON null under "error".
        /// </summary>
        private static void Ok(JObject reply) => Assert.Equal(JTokenType.Null, reply["error"].Type);

        private static JArray Devices() => (JArray)Call("GetDevices")["result"];

        /// <summary>
        /// A sensor of the test module's AXi power supply, of the given kind.
        /// </summary>
        private static string SensorId(string type) =>
            WaitFor(() => Devices().Where(d => (int)d["pid"] == 0x1c00).SelectMany(d => (JArray)Call("GetSensors", d["id"])["result"][(string)d["id"]])
                .Where(s => (string)s["sensor-type"] == type).Select(s => (string)s["id"]).FirstOrDefault(), id => id != null);

        [Fact]
        public void StartChainPutsTheTestDeviceIntoTheCache()
        {
            // Reads the service's device cache directly, not through the pipe.
            var devices = WaitFor(() => GlobalLocator.DeviceCache.GetDevices(), d => d.Count > 0);
            Assert.NotEmpty(devices.SelectMany(d => d.Sensors.Values));
        }

        [Fact]
        public void GetDevicesAndGetSensorsListTheCache()
        {
            var device = WaitFor(Devices, d => d.Count > 0).First();
            var reply = Call("GetSensors", new JArray((string)device["id"]));
            // The reply carries the request's number 7.
            Assert.Equal(7, (int)reply["number"]);
            Assert.NotEmpty((JArray)reply["result"][(string)device["id"]]);
        }

        [Fact]
        public void GetSensorValuesAndLastValuesReadTheSensor()
        {
            var id = SensorId("temperature");
            Assert.NotNull(Call("GetSensorValues", id)["result"][id]);
            // The last-values list grows with each reading, so waiting for more than one value
            // shows the sensor is being read repeatedly.
            WaitFor(() => (JArray)Call("GetLastSensorValues", id)["result"][id], values => values.Count > 1);
        }

        [Fact]
        public void FanSettingsDriveTheFanAndDefaultSettingsApplyToo()
        {
            var fan = SensorId("fan");
            Func<float> speed = () => (float)Call("GetSensorValues", fan)["result"][fan];

            // A fixed 100 percent must raise the reading above 1500.
            Ok(Call("SetSensorSettings", new JObject { [fan] = new JObject { ["mode"] = "fixed", ["percents"] = 100 } }));
            var full = WaitFor(speed, v => v > 1500);
            Ok(Call("SetSensorDefaultSettings", new JObject { [fan] = new JObject { ["mode"] = "fixed", ["percents"] = 30 } }));
            // After the default settings with 30 percent, the reading must fall at least 300 below
            // the full-speed value.
            WaitFor(speed, v => v < full - 300);
        }

        [Fact]
        public void OverCurrentProtectionSetOnAnOutputIsEnabledOnTheSupply()
        {
            var output = SensorId("current-item-12");
            // The output's index is taken from the sensor id; for example, "sensindex<3>" gives 3.
            var index = byte.Parse(System.Text.RegularExpressions.Regex.Match(output, "sensindex<(\\d+)>").Groups[1].Value);
            // A second mock on the same device instance. The test reads the protection flag
            // through it, so the service's setting has to show there.
            var supply = new ZalvivoDeviceMock(new DeviceInstance(FlextronicsDeviceDefinition.DefaultDistinguishInfo, "FakeZalvivo0"));
            Func<bool> enabled = () => supply.Get12VOutputOverCurrentPotectionEnabled(index).Result;

            Ok(Call("SetSensorSettings", new JObject { [output] = new JObject { ["ocp-enabled"] = false, ["ocp-limit"] = 30 } }));
            // Turning protection off and then on checks that both values reach the supply.
            WaitFor(enabled, on => !on);
            Ok(Call("SetSensorSettings", new JObject { [output] = new JObject { ["ocp-enabled"] = true, ["ocp-limit"] = 30 } }));
            WaitFor(enabled, on => on);
        }

        [Fact]
        public void NotificationOnAVirtualSensorIsBroadcastWhenCrossedAndSuppressed()
        {
            var sensor = "vid<1b1c>pid<fffffe>serial<>index<0>senstype<Temperature>sensindex<7>";
            // Sets a starting value of 20, below the notification threshold of 50 set next.
            Call("SetVirtualSensor", new JObject { ["sensor-id"] = sensor, ["sensor-value"] = 20 });
            Ok(Call("SetNotifications", new JObject { [sensor] = new JObject { ["leds-action"] = new JObject { ["active"] = true, ["value"] = 50, ["color"] = "#ff0000" } } }));

            // The service holds back the first triggers after a start or a suppression.
            var broadcast = Broadcast("NotificationTriggered", m => true, i => Call("SetVirtualSensor", new JObject { ["sensor-id"] = sensor, ["sensor-value"] = 60 + i }));
            Assert.Equal(sensor, (string)broadcast["parameters"]["sensor-id"]);
            Ok(Call("SuppressNotification"));

            // A single crossing after the suppression is held back, then broadcast all the same.
            Broadcast("NotificationTriggered", m => (float)m["parameters"]["sensor-value"] == 90, i => { if (i == 0) Call("SetVirtualSensor", new JObject { ["sensor-id"] = sensor, ["sensor-value"] = 90 }); });
            // Suppressing again at the end leaves the notification held back for the tests that
            // follow.
            Ok(Call("SuppressNotification"));
        }

        [Fact]
        public void FirmwareUpdateOfAProControllerIsBroadcastUntilDoneAndTheControllerIsListedAgain()
        {
            var controller = (string)WaitFor(Devices, d => d.Any(x => (int)x["pid"] == 0x0c10)).First(x => (int)x["pid"] == 0x0c10)["id"];
            var image = System.IO.Path.GetTempFileName();
            // A 100-byte image holding the bytes 1 to 100.
            System.IO.File.WriteAllBytes(image, Enumerable.Range(1, 100).Select(i => (byte)i).ToArray());

            // The update is requested once, in the first round; the test then waits for a progress
            // broadcast whose state is "done".
            var done = Broadcast("FirmwareUpdateProgressChanged", m => (string)m["parameters"]["state"] == "done",
                i => { if (i == 0) Ok(Call("FirmwareUpdate", new JObject { ["device-id"] = controller, ["path"] = image })); });
            Assert.Equal(controller, (string)done["parameters"]["update-id"]);

            // Back from its bootloader, the controller is found again, with the image's version.
            var listed = WaitFor(Devices, d => d.Any(x => (int)x["pid"] == 0x0c10)).First(x => (int)x["pid"] == 0x0c10);
            // The controller comes back under the same id it had before the update.
            Assert.Equal(controller, (string)listed["id"]);
            Assert.Equal("1.2.3", (string)listed["firmware-version"]);
        }

        [Fact]
        public void LedSettingOfAProControllerReachesItsStrip()
        {
            var controller = (string)WaitFor(Devices, d => d.Any(x => (int)x["pid"] == 0x0c10)).First(x => (int)x["pid"] == 0x0c10)["id"];
            var led = ((JArray)Call("GetSensors", controller)["result"][controller]).First(s => (string)s["sensor-type"] == "led")["id"];
            // One static red group covering LEDs 0 to 3; channel two is disconnected, with no
            // groups.
            var group = new JObject { ["start-index"] = 0, ["length"] = 4, ["group-mode"] = "static", ["colors"] = new JArray("#ff0000") };
            var off = new JObject { ["channel-type"] = "disconnected", ["brightness"] = 0, ["groups"] = new JArray() };
            Ok(Call("SetSensorSettings", new JObject { [(string)led] = new JObject { ["channel-one"] = new JObject { ["channel-type"] = "non-sp-fan", ["brightness"] = 100, ["groups"] = new JArray(group) }, ["channel-two"] = off } }));

            // Waits until the controller's channel 0 has received exactly one group.
            var written = WaitFor(() => fixture.Barbuda.GetLedGroups(0), g => g.Count == 1).Single();
            // Bytes 7 to 9 of the written group hold the red 255, 0, 0 from "#ff0000".
            Assert.Equal(new byte[] { 255, 0, 0 }, written.Skip(7).Take(3).ToArray());
        }

        [Fact]
        public void AutodetectOfALightsabersControllerIsBroadcast()
        {
            var controller = (string)WaitFor(Devices, d => d.Any(x => (int)x["pid"] == 0x0c23)).First(x => (int)x["pid"] == 0x0c23)["id"];

            // Autodetect is requested once, in the first round; the completion broadcast names the
            // controller.
            var result = Broadcast("AutodetectCompleted", m => true, i => { if (i == 0) Ok(Call("Autodetect", controller)); });
            Assert.Equal(controller, (string)result["parameters"]["device-id"]);
        }

        [Fact]
        public void DebugLoggingWritesItsLogsAndRemoveDeletesThem()
        {
            var trace = System.IO.Path.Combine(GlobalLocator.NLogConfigurator.DefaultPath, "Service_Trace.log");
            Ok(Call("DebugLoggingSetup", new JObject { ["enabled"] = true, ["log-folder"] = System.IO.Path.GetTempPath() }));
            // Turning debug logging on creates the trace file in the logger's default path.
            WaitFor(() => System.IO.File.Exists(trace), e => e);

            Ok(Call("DebugLoggingSetup", new JObject { ["enabled"] = false }));
            Ok(Call("DebugLoggingRemove"));
            // Turning logging off and then removing it deletes the trace file.
            Assert.False(System.IO.File.Exists(trace));
        }

        [Fact]
        public void CoolingLoggingCanBeTurnedOn()
        {
            Ok(Call("CoolingLoggingSetup", new JObject { ["enabled"] = true }));
            // Only checks that turning cooling logging on and off both succeed.
            Ok(Call("CoolingLoggingSetup", new JObject { ["enabled"] = false }));
        }

        [Fact]
        public void UnknownIdsMethodsAndParametersGetTheirErrors()
        {
            Assert.Equal("unknown-device-id", (string)Call("GetSensors", "nodevice")["error"]["code"]);
            Assert.Equal("unknown-sensor-id", (string)Call("GetSensorValues", "nosensor")["error"]["code"]);
            Assert.Equal("unknown-method", (string)Call("NoSuchMethod")["error"]["code"]);
            // An object where an id is expected, and a text value where a number is expected (next
            // line), both give parse-parameters.
            Assert.Equal("parse-parameters", (string)Call("GetSensors", new JObject())["error"]["code"]);
            Assert.Equal("parse-parameters", (string)Call("SetVirtualSensor", new JObject { ["sensor-id"] = "x", ["sensor-value"] = "warm" })["error"]["code"]);
            Assert.Equal("unknown-sensor-id", (string)Call("SetSensorSettings", new JObject { ["nosensor"] = new JObject() })["error"]["code"]);
            var device = (string)WaitFor(Devices, d => d.Count > 0).First()["id"];
            // Saving to the first listed device gives incorrect-device; the test expects that
            // device not to support saving.
            Assert.Equal("incorrect-device", (string)Call("SaveToDevice", device)["error"]["code"]);
        }
    }
    /// <summary>
    /// The service started without -test, as on this machine: the HID devices of stubs/StandInMachine (named by
    /// the service's configuration outside Windows), the SiUSBXp and display library stand-ins. CPU and memory
    /// come through the 004 helper, which CpuIdTests cover.
    /// </summary>
    [Collection("SiUSBXp")]
    public class ProductionServiceTests
    {
        [Fact]
        public void EveryFamilyIsListedWithAReading()
        {
            // Installed before Startup composes the service, so discovery reads the machine's
            // device list.
            HidDeviceCachedProvider.DeviceList = new CyvaVan.StandIns.Machine.StandInMachineDeviceList();
            // The HID family tests keep their devices in the list.
            HidFamilies.StandInDeviceList.Install();
            // Composes the service without "-test"; the monitor and the pipe server are then
            // started by hand.
            new Startup(new[] { "-pause", "100" }).ConfigureDependencies();
            var monitor = GlobalLocator.Kernel.Get<IDevicesMonitor>();
            monitor.Start();
            var server = new LinkServer();
            server.Start();
            try
            {
                // Pro (Barbuda), Platinum, Asetek Pro, Zalvivo AXi, Coolit, HX, GPU.
                var pids = new[] { 0x0c10, 0x0c18, 0x0c12, 0x1c02, 0x0c043c, 0x1c06, 0x0002 };
                var missing = pids.ToList();
                // Up to 150 rounds, one second apart, until every expected pid has been seen with
                // a reading.
                for (int i = 0; i < 150 && missing.Count > 0; i++)
                {
                    Thread.Sleep(1000);
                    foreach (var device in (JArray)ServiceTests.Call("GetDevices")["result"])
                    {
                        var sensors = ((JArray)ServiceTests.Call("GetSensors", device["id"])["result"][(string)device["id"]]).Select(s => (string)s["id"]).ToArray();
                        var values = (JObject)ServiceTests.Call("GetSensorValues", new JArray(sensors))["result"];
                        // A device counts as soon as any one of its sensors has a non-null value;
                        // Remove does nothing for a pid already removed or not in the list.
                        if (values != null && values.Properties().Any(v => v.Value.Type != JTokenType.Null))
                        {
                            missing.Remove((int)device["pid"]);
                        }
                    }
                }

                Assert.Empty(missing);
            }
            finally
            {
                // The server and monitor are stopped even when the assertion fails, so the tests
                // after this one get the pipe and the devices back.
                server.Stop();
                monitor.Stop();
                monitor.Dispose();
            }
        }
    }
}
