/*
 * Runs the CPU helper process as a class fixture and tests clients of it. The fixture starts the
 * helper under mono from the build tree, waits for its ready line and kills it when disposed;
 * Start can be called again to bring it back. Tests query the SDK through CpuIdRemoteProvider and
 * visit CPU and memory components with a thread-safe Visitor. They also send memory LED settings
 * and poll SMBus registers until the written values appear, and stop the helper to watch
 * availability change. The memory tests set the sharing singleton's private isLink field by
 * reflection so modules are enumerated; the singleton keeps that value for later tests.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.CpuId;
using CyvaVan.Common.DevicesDefinitions.DevicesSharing;
using CyvaVan.Common.DevicesDefinitions.Dram;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.CpuId;
using CyvaVan.Common.Shared.DataSerialization.Dram;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Module.Common;
using CyvaVan.Module.CpuId.Mocks;
using CyvaVan.Module.CpuIdDevice;
using CyvaVan.Module.Dram;
using CyvaVan.Module.Dram.Mocks;
using Xunit;

namespace CyvaVan.Tests
{
    /// <summary>
    /// The CPU helper (004) started by the README's command, on the CPUID SDK stand-in next to it.
    /// </summary>
    public sealed class CpuIdHelper : IDisposable
    {
        /// <summary>
        /// Replaced on every Start; Dispose acts only on the most recent process.
        /// </summary>
        private Process process;

        public CpuIdHelper()
        {
            Start();
        }

        public void Start()
        {
            // cd 004_CyvaVanServiceCpuIdRemote/bin/<configuration>/net48 && mono Elmetec.Service.CpuIdRemote64.exe
            var testDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'));
            // The trailing slash is trimmed first so that walking Parent five times starts from
            // the output directory itself.
            var root = testDir.Parent.Parent.Parent.Parent.Parent.FullName;
            // The output directory's parent name is the build configuration, so the helper comes
            // from the same configuration as the tests.
            var helperDir = Path.Combine(root, "004_CyvaVanServiceCpuIdRemote", "bin", testDir.Parent.Name, "net48");
            var ready = new ManualResetEventSlim();
            process = new Process { StartInfo = new ProcessStartInfo("mono", "Elmetec.Service.CpuIdRemote64.exe") { WorkingDirectory = helperDir, UseShellExecute = false, RedirectStandardOutput = true } };
            // e.Data is null when the output stream ends, hence the null check before StartsWith.
            process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("The service is ready")) ready.Set(); };
            process.Start();
            // OutputDataReceived fires only after BeginOutputReadLine, which must come after
            // Start.
            process.BeginOutputReadLine();
            // Fails the fixture, and every test in the class, if no ready line arrives within 30
            // seconds.
            Assert.True(ready.Wait(TimeSpan.FromSeconds(30)), "the helper did not load the SDK");
        }

        public bool WaitForExit()
        {
            // Returns false if the helper is still running after 15 seconds.
            return process.WaitForExit(15000);
        }

        public void Dispose()
        {
            // The helper may already have ended, for example after the stop test, so Kill is
            // attempted only on a running process.
            if (!process.HasExited)
            {
                process.Kill();
            }
        }
    }

    /// <summary>
    /// xUnit creates one helper for the whole class and passes the same instance to each test's
    /// constructor.
    /// </summary>
    public class CpuIdTests : IClassFixture<CpuIdHelper>
    {
        private readonly CpuIdHelper helper;

        public CpuIdTests(CpuIdHelper helper)
        {
            this.helper = helper;
        }

        [Fact]
        public void HelperAnswersTheClientWithTheProcessorNameAndItsLoad()
        {
            var sdk = CpuIdRemoteProvider.Sdk;
            // Reads the processor name from the first "model name" line of /proc/cpuinfo.
            // Splitting at the first colon only keeps any later colons in the name.
            var cpuName = File.ReadLines("/proc/cpuinfo").First(l => l.StartsWith("model name")).Split(new[] { ':' }, 2)[1].Trim();
            int id = 0, raw = 0;
            string name = null;
            // value starts at -1, outside 0–100, so the range check fails if the call never writes
            // it.
            float value = -1, min = 0, max = 0;

            Assert.True(sdk.RefreshInformation());
            Assert.Equal(cpuName, sdk.GetDeviceName(0));
            // Asks for device 0, sensor index 0 of the utilization class; the ref arguments
            // receive the sensor's fields.
            Assert.True(sdk.GetSensorInfos(0, 0, sdk.SensorClassUtilization, ref id, ref name, ref raw, ref value, ref min, ref max));
            Assert.Equal("Processor", name);
            Assert.InRange(value, 0, 100);
        }

        [Fact]
        public async Task CpuIdDeviceComponentReportsCpuBoardAndDriveSensorsAndBecomesAvailable()
        {
            var states = new List<RemoteAvailabilityState>();
            var component = new CpuIdAvailabilityStateComponent();
            component.RegisterAvailabilityStateChangedCallback((tag, state) => states.Add(state));
            var visitor = new Visitor();

            await component.Accept(visitor);

            // Each reading is labelled by its device pid and the sensor type decoded from its path
            // token, giving strings such as "proc Load".
            var sensors = visitor.Data.Select(d => d.DeviceInfo.DeviceTypeInfo.Pid + " " + CpuIdDevicePathTokenParser.Instance.GetEnumValue<CpuIdDeviceSensorType>(d.DevicePathToken)).ToList();
            Assert.Contains("proc Load", sensors);
            Assert.Contains("proc Temperature", sensors);
            Assert.Contains("mainboard Fan", sensors);
            Assert.Contains("mainboard SouthBridgeModel", sensors);
            Assert.Contains("drive Temperature", sensors);
            // A single Accept on a working helper must raise exactly one state change, to
            // Available.
            Assert.Equal(new[] { RemoteAvailabilityState.Available }, states.ToArray());
        }

        [Fact]
        public async Task CpuIdComponentReportsSensorsByDeviceType()
        {
            var visitor = new Visitor();

            await new CyvaVan.Module.CpuId.CpuIdComponent().Accept(visitor);

            // Labels combine the device type and the sensor type, both decoded from the path
            // token.
            var types = visitor.Data.Select(d => CpuIdDevicePathTokenParser.Instance.GetEnumValue<CpuIdDeviceType>(d.DevicePathToken) + " " + CpuIdDevicePathTokenParser.Instance.GetEnumValue<CpuIdDeviceSensorType>(d.DevicePathToken)).ToList();
            Assert.Contains("Processor Load", types);
            Assert.Contains("MainBoard Voltage", types);
            Assert.Contains("Drive Temperature", types);
        }

        [Fact]
        public async Task CpuAndMemoryComponentsPolledTogetherOnTheMonitorsQueueBothReportWithinOnePass()
        {
            // As 013's DevicesMonitor polls: every component's Accept started on one QueuedTaskScheduler, then awaited together.
            var queue = new QueuedTaskScheduler();
            var cpu = new Visitor();
            var dram = new Visitor();
            var watch = Stopwatch.StartNew();

            // StartNew returns a task of a task; Unwrap makes WhenAll wait for each asynchronous
            // Accept to finish, not merely to start.
            await Task.WhenAll(
                Task.Factory.StartNew(() => new CpuIdAvailabilityStateComponent().Accept(cpu), CancellationToken.None, TaskCreationOptions.None, queue).Unwrap(),
                Task.Factory.StartNew(() => new DramComponentTimingsOnly(null).Accept(dram), CancellationToken.None, TaskCreationOptions.None, queue).Unwrap());

            Assert.Contains(cpu.Data, d => d.DeviceInfo.DeviceTypeInfo.Pid == "proc");
            Assert.Contains(dram.Data, d => d.DeviceInfo.DeviceTypeInfo.Pid == "dramtimings");
            // Well within the client's one-minute timeout.
            Assert.InRange(watch.ElapsedMilliseconds, 0, 30000);
        }

        [Fact]
        public async Task DramComponentReportsTimingsAndModulesAndItsLedModeReadsBackFromTheBus()
        {
            // The test host stands where the link service runs, which enumerates the memory modules.
            typeof(DevicesSharingService).GetField("isLink", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(DevicesSharingService.Instance, true);
            // Disposed at the end: the cascade's sync would go on writing to the bus after the test.
            using (var dram = new DramComponent(null))
            {
                dram.RegisterGroups(new NoGroups());
                var visitor = new Visitor();

                await dram.Accept(visitor);

                // Single requires exactly one CAS latency entry among the timings; its value must
                // be 16.
                var cas = visitor.Data.Single(d => d.DeviceInfo.DeviceTypeInfo.Pid == "dramtimings" && DramTimingsPathTokenParser.Instance.GetEnumValue<DramTimingsType>(d.DevicePathToken) == DramTimingsType.CasLatency);
                Assert.Equal(16f, ByteDataDeserializer.ConvertFloatFromBytes(cas.Data));
                // Two temperature readings on dram devices, one for each module.
                Assert.Equal(2, visitor.Data.Count(d => d.DeviceInfo.DeviceTypeInfo.Pid == "dram" && DramPathTokenParser.Instance.GetEnumValue<DramSensorType>(d.DevicePathToken) == DramSensorType.Temperature));

                var settings = new DramLedRgbSyncSetSettings(new SensorInstance(new DeviceInstance("dramled", "1b1c", "CMR16GX4M2C3200C16", 0), "DRAM#1")) { Mode = DramLedRgbMode.Cascade, NumberOfColors = 1, Colors = new List<RgbColor> { new RgbColor(200, 10, 20) } };
                await dram.ProcessControlData(DramCommunicationDataHelper.CreateLedCommunicationDataFromSettings(settings, settings.Sensors[0].ParentDevice, DramLedType.Rgb));

                // The write runs on a task of its own, and under Mono each call to the helper takes about 100 ms.
                byte mode = 0, red = 0;
                // Polls at most 300 times, 100 ms apart (about 30 seconds). It stops once register
                // 0xA6 reads 1 and 0xB0 reads 200, the values this test expects after a cascade
                // with red 200.
                for (var i = 0; i < 300 && !(mode == 1 && red == 200); i++)
                {
                    await Task.Delay(100);
                    CpuIdRemoteProvider.Sdk.ReadSMBus(0, 0x58, 0xA6, ref mode);
                    CpuIdRemoteProvider.Sdk.ReadSMBus(0, 0x58, 0xB0, ref red);
                }

                Assert.Equal(1, mode);
                Assert.Equal(200, red);
            }
        }

        [Fact]
        public async Task AnOverheatedModuleIsDimmedAgainAfterABrightModeIsSet()
        {
            typeof(DevicesSharingService).GetField("isLink", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(DevicesSharingService.Instance, true);
            using (var dram = new DramComponent(null))
            {
                // HotGroups reports 80 degrees for every device, so each Accept sees the modules
                // as hot.
                dram.RegisterGroups(new HotGroups());
                await dram.Accept(new Visitor());

                await SetStatic(dram, 200);
                // After SetStatic has brought 0xA9 to 100, this hot pass must bring it back down
                // to 5.
                await dram.Accept(new Visitor());
                await ExpectRegister(0xA9, 5);

                // A second bright setting with a different red value shows the dimming happens
                // again, not just once.
                await SetStatic(dram, 150);
                await dram.Accept(new Visitor());
                await ExpectRegister(0xA9, 5);
            }
        }

        /// <summary>A static colour at full brightness, once the module holds it.</summary>
        private static async Task SetStatic(DramComponent dram, byte red)
        {
            // Red varies between calls, so register 0xB0 shows which setting the module currently
            // holds.
            var settings = new DramLedRgbSyncSetSettings(new SensorInstance(new DeviceInstance("dramled", "1b1c", "CMR16GX4M2C3200C16", 0), "DRAM#1")) { Mode = DramLedRgbMode.Static, NumberOfColors = 1, Colors = new List<RgbColor> { new RgbColor(red, 10, 20) } };
            await dram.ProcessControlData(DramCommunicationDataHelper.CreateLedCommunicationDataFromSettings(settings, settings.Sensors[0].ParentDevice, DramLedType.Rgb));
            await ExpectRegister(0xB0, red);
            // The static mode must first reach 100 on 0xA9 before a caller's hot pass is checked.
            await ExpectRegister(0xA9, 100);
        }

        private static async Task ExpectRegister(byte register, byte expected)
        {
            byte value = 0;
            // Polls at most 300 times, 100 ms apart. Because value starts at 0, an expected value
            // of 0 ends the loop before any bus read.
            for (var i = 0; i < 300 && value != expected; i++)
            {
                await Task.Delay(100);
                CpuIdRemoteProvider.Sdk.ReadSMBus(0, 0x58, register, ref value);
            }

            Assert.Equal(expected, value);
        }

        /// <summary>Every device has one temperature sensor, at 80 degrees.</summary>
        private class HotGroups : IGroupsService
        {
            public IReadableSettings Settings => null;

            public GroupSetting GetGroupSetting(SensorInstance sensor) => null;

            /// <summary>
            /// Every group temperature is 80, whatever the source.
            /// </summary>
            public double GetGroupTemperature(SensorInstance tempSource) => 80;

            /// <summary>
            /// One sensor named "Temperature" per device, which gives every device a temperature
            /// source.
            /// </summary>
            public IEnumerable<SensorInstance> GetTempSensorsForParent(DeviceInstance device) => new[] { new SensorInstance(device, "Temperature") };

            public void SetOrUpdateGroupTemperature(SensorInstance tempSource, double tempValue)
            {
            }
        }

        [Fact]
        public async Task CpuIdAndDramComponentMocksReportTheirTestDevicesWhenEnabled()
        {
            var visitor = new Visitor();

            await new CpuIdComponentMock().Accept(visitor);
            await new DramComponentMock().Accept(visitor);
            // Mocks without Enabled add nothing, so the counts below come only from the enabled
            // mocks.
            Assert.Empty(visitor.Data);

            await new CpuIdComponentMock { Enabled = true }.Accept(visitor);
            Assert.Equal(4, visitor.Data.Select(d => d.DeviceInfo).Distinct().Count());
            // Exactly 25 entries (1 + 12 × 2) must carry the Processor device type in their token.
            Assert.Equal(1 + 12 * 2, visitor.Data.Count(d => CpuIdDevicePathTokenParser.Instance.GetEnumValue<CpuIdDeviceType>(d.DevicePathToken) == CpuIdDeviceType.Processor));

            var dram = new Visitor();
            await new DramComponentMock { Enabled = true }.Accept(dram);
            var temperatures = dram.Data.Where(d => DramPathTokenParser.Instance.GetEnumValue<DramSensorType>(d.DevicePathToken) == DramSensorType.Temperature).ToList();
            // Temperature entries must come from two distinct modules, told apart by serial
            // number.
            Assert.Equal(2, temperatures.Select(d => d.DeviceInfo.SerialNumber).Distinct().Count());
            Assert.Equal(2, dram.Data.Count(d => d.DeviceInfo.DeviceTypeInfo.Pid == "dramled"));
        }

        [Fact]
        public async Task WithTheHelperDownTheClientFailsAndTheComponentReportsNotAvailable()
        {
            var states = new List<RemoteAvailabilityState>();
            var component = new CpuIdAvailabilityStateComponent();
            component.RegisterAvailabilityStateChangedCallback((tag, state) => states.Add(state));
            // This first Accept records Available while the helper still runs.
            await component.Accept(new Visitor());

            try
            {
                CpuIdRemoteProvider.StopRemoteService();
                // Stopping must end the helper process within 15 seconds.
                Assert.True(helper.WaitForExit());

                Assert.False(CpuIdRemoteProvider.IsAlive);
                await component.Accept(new Visitor());
                // The second Accept must add exactly one further state, NotAvailable, after the
                // first.
                Assert.Equal(new[] { RemoteAvailabilityState.Available, RemoteAvailabilityState.NotAvailable }, states.ToArray());
            }
            finally
            {
                // Runs even if an assertion fails, so later tests in the class find the helper
                // running again. SpinUntil waits up to 10 seconds and its result is not checked.
                helper.Start();
                SpinWait.SpinUntil(() => CpuIdRemoteProvider.IsAlive, 10000);
            }
        }

        private class Visitor : ISensorVisitor
        {
            /// <summary>
            /// A concurrent queue, because the queue test and components may call Visit from more
            /// than one thread.
            /// </summary>
            private readonly ConcurrentQueue<DeviceCommunicationData> data = new ConcurrentQueue<DeviceCommunicationData>();

            public IReadableSettings Settings => null;

            /// <summary>
            /// Returns a new list on every call, a snapshot taken at that moment.
            /// </summary>
            public List<DeviceCommunicationData> Data => data.ToList();

            public void Visit(params DeviceCommunicationData[] items)
            {
                foreach (var item in items)
                {
                    data.Enqueue(item);
                }
            }
        }

        private class NoGroups : IGroupsService
        {
            public IReadableSettings Settings => null;

            public GroupSetting GetGroupSetting(SensorInstance sensor) => null;

            public double GetGroupTemperature(SensorInstance tempSource) => 0;

            public IEnumerable<SensorInstance> GetTempSensorsForParent(DeviceInstance device) => Enumerable.Empty<SensorInstance>();

            public void SetOrUpdateGroupTemperature(SensorInstance tempSource, double tempValue)
            {
            }
        }
    }
}
