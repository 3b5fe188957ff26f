/*
 * Drives one shared static cooler component through repeated passes, as a long-running service
 * would. Each pass announces device arrival, then collects readings into a recording visitor.
 * Control messages are built from a device taken from such a visitor, a path token and payload
 * bytes. Read sends the initial lighting settings to both classic devices once per run and then
 * reads again, so every test gets readings taken after that step. The tests decode the recorded
 * bytes to check value ranges, settings read back on the next pass, the guard after concurrent
 * visits, the stored-settings notice, firmware progress and a buffer's rounding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.AsetekCooler;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Devices.Zalvivo;
using CyvaVan.Devices.Zalvivo.Factories;
using CyvaVan.Module.AsetekCooler;
using CyvaVan.Module.AsetekCooler.AsetekPro;
using CyvaVan.Module.AsetekCooler.Mocks;
using Xunit;

namespace CyvaVan.Tests
{
    /// <summary>
    /// AsetekCoolerComponent on the SiUSBXp stand-in (coolers v1 0c02, v2 0c08, Pro 0c12), one
    /// component as the service holds one.
    /// </summary>
    [Collection("SiUSBXp")]
    public class AsetekCoolerTests
    {
        /// <summary>
        /// The component receives this visitor at construction. The firmware test waits until it
        /// holds data for the Pro device and reads the progress value from it.
        /// </summary>
        private static readonly RecordingVisitor Communicator = new RecordingVisitor();

        /// <summary>
        /// Receives the component's notifications through the callback registered in
        /// CreateComponent. It is static, so it keeps entries across tests unless a test clears it.
        /// </summary>
        private static readonly List<string> Messages = new List<string>();

        /// <summary>
        /// This must stay below Communicator and Messages. Static initializers run in text order,
        /// so placing it above them would hand CreateComponent null fields.
        /// </summary>
        private static readonly AsetekCoolerComponent Component = CreateComponent();

        private static readonly AsetekCoolerPathTokenParser Classic = AsetekCoolerPathTokenParser.Instance;

        private static readonly AsetekCoolerProPathTokenParser Pro = AsetekCoolerProPathTokenParser.Instance;

        private static AsetekCoolerComponent CreateComponent()
        {
            var component = new AsetekCoolerComponent(Communicator, null);
            component.RegisterGroups(new NoGroups());
            component.RegisterNotificationsCallback(Messages.Add);
            return component;
        }

        /// <summary>
        /// Static like Component, so the lighting step runs at most once for all tests in the
        /// class, whichever test reads first.
        /// </summary>
        private static bool lightingGiven;

        /// <summary>
        /// Classic coolers report readings once their lighting settings have been given, which the
        /// service does when it first sees them.
        /// </summary>
        private static async Task<RecordingVisitor> Read()
        {
            // Arrival is announced on every pass, so the component looks for devices again before
            // each visit.
            await Component.OnDeviceArrival();
            var visitor = new RecordingVisitor();
            await Component.Accept(visitor);
            if (!lightingGiven)
            {
                lightingGiven = true;
                // The same sixteen-byte payload goes unchanged to both classic devices.
                byte[] lighting = { 255, 0, 0, 0, 0, 255, 255, 255, 255, 60, 5, 1, 1, 0, 0, 1 };
                // Uses the visitor from this same pass, because Control looks up each device by
                // pid in the visitor it is given.
                await Control(visitor, "0c02", Classic.CreateToken(AsetekCoolerControllerType.InitialSettings), lighting);
                await Control(visitor, "0c08", Classic.CreateToken(AsetekCoolerControllerType.InitialSettings), lighting);
                // The flag is set before this call, so the recursion goes only one level deep. The
                // caller gets the second pass's visitor, which holds readings taken after the
                // settings.
                return await Read();
            }

            return visitor;
        }

        private static Task Control(RecordingVisitor seen, string pid, DevicePathToken token, params byte[] data)
        {
            // The visitor passed in must have seen the pid; otherwise there is no device to
            // address.
            return Component.ProcessControlData(new DeviceCommunicationData(seen.Device(pid), token, data));
        }

        [Fact]
        public async Task EachKindIsFoundAndRead()
        {
            var seen = await Read();

            foreach (var pid in new[] { "0c02", "0c08" })
            {
                var device = seen.Device(pid);
                // Each reading is raw bytes decoded from offset 0: fan and pump speeds as UInt16,
                // temperature as a float.
                Assert.InRange(BitConverter.ToUInt16(seen.Value(Classic, device, AsetekCoolerSensorType.FanRpm), 0), 600, 2000);
                Assert.InRange(BitConverter.ToUInt16(seen.Value(Classic, device, AsetekCoolerSensorType.PumpRpm), 0), 1800, 2970);
                Assert.InRange(BitConverter.ToSingle(seen.Value(Classic, device, AsetekCoolerSensorType.Temperature), 0), 25f, 40f);
            }

            var pro = seen.Device("0c12");
            Assert.Equal("Asetek Pro Cooler", ByteDataDeserializer.ConvertStringFromBytes(seen.Value(Pro, pro, AsetekCoolerProSensorType.DeviceName)));
            Assert.InRange(BitConverter.ToSingle(seen.Value(Pro, pro, AsetekCoolerProSensorType.Temperature), 0), 20f, 40f);
            // Pro fan readings are selected by sensor type and also by fan number.
            Assert.InRange(BitConverter.ToUInt16(seen.Value(Pro, pro, AsetekCoolerProSensorType.FanRpm, AsetekCoolerProFanNumber.Fan2), 0), 500, 2400);
            Assert.Equal(4, seen.Value(Pro, pro, AsetekCoolerProSensorType.FirmwareVersion).Length);
        }

        [Fact]
        public async Task PumpAndFanSettingsAreAppliedAndReadBack()
        {
            var seen = await Read();
            // All three settings go out before the next read. The pump in Performance mode is
            // expected at 2690–2710.
            await Control(seen, "0c12", Pro.CreateToken(AsetekCoolerProCommandType.PumpModeSettings), (byte)AsetekCoolerProPumpMode.Performance);
            // With payload 0, 100, the next pass must show Fan1 at exactly 2400, the top of the
            // Fan2 range accepted in the first test.
            await Control(seen, "0c12", Pro.CreateToken(AsetekCoolerProCommandType.SetFixedPercentFans), 0, 100);
            // Classic pump setting 66 reads back as 2970, the top of the classic pump range above.
            await Control(seen, "0c08", Classic.CreateToken(AsetekCoolerControllerType.PumpRpm), 66);
            // A fresh pass is needed because the old visitor holds readings from before the
            // settings.
            seen = await Read();

            var pro = seen.Device("0c12");
            Assert.InRange(BitConverter.ToUInt16(seen.Value(Pro, pro, AsetekCoolerProSensorType.PumpRpm), 0), 2690, 2710);
            Assert.Equal(2400, BitConverter.ToUInt16(seen.Value(Pro, pro, AsetekCoolerProSensorType.FanRpm, AsetekCoolerProFanNumber.Fan1), 0));
            Assert.Equal(2970, BitConverter.ToUInt16(seen.Value(Classic, seen.Device("0c08"), AsetekCoolerSensorType.PumpRpm), 0));
        }

        [Fact]
        public async Task ReadingsAtOnceLeaveTheDevicesGuardFree()
        {
            await Read();
            // The service reaches one cooler from several threads (its polls, the settings it applies).
            var readers = Enumerable.Range(0, 4).Select(_ => Task.Run(async () => { for (int i = 0; i < 1500; i++) await Component.Accept(new RecordingVisitor()); })).ToArray();
            Task.WaitAll(readers, 120000);

            // Creates and disposes a new guard lock on a separate task. Wait(5000) returns false
            // if that does not complete within five seconds, for example if a reader still holds
            // the guard.
            Assert.True(Task.Run(() => new CyvaVan.Common.ElmetecThreadDevicesGuardLock().Dispose()).Wait(5000));
        }

        [Fact]
        public async Task ProSettingsAreStoredAndTheClientIsTold()
        {
            var seen = await Read();
            // The list is static and shared, so it is emptied first; only this store's notice is
            // compared.
            Messages.Clear();
            await Control(seen, "0c12", Pro.CreateToken(AsetekCoolerProCommandType.StoreSettings));
            Assert.Equal(new[] { "SuccessAsetekStore" }, Messages);
        }

        [Fact]
        public async Task ProFirmwareIsUpdatedTo100Percent()
        {
            var seen = await Read();
            string image = Path.GetTempFileName();
            // The file is 204 bytes: four leading bytes, then the values 0 to 199. The Pro device
            // must later report those four leading bytes as its firmware version.
            File.WriteAllBytes(image, new byte[] { 2, 1, 0, 3 }.Concat(Enumerable.Range(0, 200).Select(i => (byte)i)).ToArray());
            // The payload is the file path serialized as bytes, not the image contents.
            await Control(seen, "0c12", Pro.CreateToken(AsetekCoolerProCommandType.UpdateFirmware), ByteDataSerializer.ConvertToBytes(image));

            var pro = seen.Device("0c12");
            // The list is read under its own lock because it may be written while this check runs.
            Func<bool> finished = () => { lock (Communicator.Data) { return Communicator.Data.Any(d => d.DeviceInfo.Equals(pro)); } };
            // Polls at most 200 times, 100 ms apart (about 20 seconds), then falls through to the
            // assertion whether or not data arrived.
            for (int i = 0; i < 200 && !finished(); i++)
            {
                await Task.Delay(100);
            }

            Assert.Equal(new byte[] { 100 }, Communicator.Value(Pro, pro, AsetekCoolerProSensorType.FirmwarePercentage));
            seen = await Read();
            Assert.Equal(new byte[] { 2, 1, 0, 3 }, seen.Value(Pro, seen.Device("0c12"), AsetekCoolerProSensorType.FirmwareVersion));
        }

        [Fact]
        public void ATemperatureWhoseTenthsRoundUpIsSentAsTheNextWhole()
        {
            var buffer = new AsetekCoolerProOutputBuffer(AsetekCoolerProCommand.SetExternalTemperature);
            buffer.Add(25.96);

            // 25.96 rounds to 26.0 at one decimal, so the float read back from offset 1 of the
            // buffer's data is exactly 26.
            Assert.Equal(26f, new AsetekCoolerProInputBuffer(buffer.Data).GetSingle(1));
        }

        [Fact]
        public async Task TestAllMockDevicesReachTheVisitor()
        {
            var asetek = new AsetekCoolerComponentMock();
            asetek.AddFakeDevices(3);
            asetek.AddFakeDevices_v2(3);
            var factory = new FlextronicsMockFactory();
            factory.EnumeratorInstance.AddFlextronicsDevices(4);
            var psu = new FlextronicsDeviceComponent(factory);
            await psu.OnDeviceArrival();

            var visitor = new RecordingVisitor();
            await asetek.Accept(visitor);
            await psu.Accept(visitor);

            // One visitor collects from both mocks: 3 + 3 cooler devices plus 4 power-supply
            // devices make 10 distinct devices.
            Assert.Equal(10, visitor.Data.Select(d => d.DeviceInfo).Distinct().Count());
        }
    }
}
