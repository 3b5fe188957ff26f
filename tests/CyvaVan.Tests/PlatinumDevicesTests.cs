/*
 * Exercises PlatinumDeviceComponent against a PlatinumCoolerStandIn held in the static
 * StandInDeviceList, covering sensor reading, pump and fan control, hardware LED writes, firmware
 * upload and the refusal of a corrupted reply. xUnit builds a new instance for each test, so the
 * constructor runs first for every test. It adds a fresh cooler, waits for the HID list to be read
 * again, then creates the component and blocks until device arrival has finished. The nested
 * Recorder is both the component's communicator and the visitor passed to Accept. Every value the
 * component pushes or is polled for lands in one list, which tests query by device and sensor
 * path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.PlatinumDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.StandIns.PlatinumCooler;
using HidFamilies;
using Xunit;

namespace CyvaVan.Tests
{
    /// <summary>
    /// 015 through PlatinumDeviceComponent, as the devices monitor drives it, on a stand-in cooler.
    /// The collection's fixture runs the tests as the link service, which uses every device.
    /// </summary>
    [Collection("SiUSBXp")]
    public class PlatinumDevicesTests
    {
        /// <summary>
        /// Used by Recorder.Last to turn a sensor path of enum values into the path code the
        /// component stamps on each record.
        /// </summary>
        private static readonly PlatinumDevicePathTokenParser Parser = PlatinumDevicePathTokenParser.Instance;

        /// <summary>
        /// Recorder is a new object for each test, so a missing entry means nothing was reported
        /// during this test.
        /// </summary>
        private readonly Recorder recorder = new Recorder();
        private readonly PlatinumDeviceComponent component;
        private readonly PlatinumCoolerStandIn cooler;
        private readonly DeviceInstance instance;

        public PlatinumDevicesTests()
        {
            // Each test adds its own cooler to the static list, so a random eight-character serial
            // keeps this test's device apart from coolers added by earlier tests.
            string serial = "PT" + Guid.NewGuid().ToString("N").Substring(0, 8);
            cooler = new PlatinumCoolerStandIn(0x0c18, serial);
            // Built from the same product id and serial as the cooler, because Recorder.Last
            // compares each record's DeviceInfo with this value.
            instance = new DeviceInstance("0c18", "1b1c", serial);
            StandInDeviceList.Add(cooler);
            StandInDeviceList.Install();
            Thread.Sleep(1000); // the HID list is re-read once its 900 ms cache runs out

            // The recorder is also the communicator, so values the component pushes by itself,
            // such as firmware progress, are recorded too.
            component = new PlatinumDeviceComponent(recorder, null);
            // Constructors cannot await, so Wait blocks until arrival is done, and every test
            // relies on the cooler already being known.
            component.OnDeviceArrival().Wait();
        }

        [Fact]
        public async Task CoolerIsFoundAndItsStateReachesTheVisitor()
        {
            cooler.Load = 80;
            await component.Accept(recorder);

            Assert.Equal("1.02.03", ByteDataDeserializer.ConvertStringFromBytes(recorder.Last(instance, PlatinumDeviceSensorType.FirmwareVersion)));
            float temperature = ByteDataDeserializer.ConvertFloatFromBytes(recorder.Last(instance, PlatinumDeviceSensorType.Temperature));
            // 1/256 degrees on the wire, reported in tenths: within 0.1 of the liquid's own value.
            Assert.InRange(temperature, cooler.LiquidTemperature - 0.1f, cooler.LiquidTemperature + 0.1f);
            Assert.True(ByteDataDeserializer.ConvertUInt16FromBytes(recorder.Last(instance, PlatinumDeviceSensorType.PumpSpeed)) > 0);
        }

        [Fact]
        public async Task PumpModeAndFanCurveAreAppliedAndReadBack()
        {
            // Seven curve points, pairing each temperature with the percentage at the same index:
            // 30 degrees at 30 percent up to 42 degrees at 100 percent.
            var temps = new double[] { 30, 32, 34, 36, 38, 40, 42 };
            var percents = new double[] { 30, 40, 50, 60, 70, 80, 100 };
            await component.ProcessControlData(PlatinumCoolerCommunicationDataHelper.CreateSingleCommandData(
                instance, PlatinumDeviceCommandType.PumpChange, new[] { (byte)PlatinumDevicePumpMode.Performance }));
            await component.ProcessControlData(PlatinumCoolerCommunicationDataHelper.CreateFanCommunicationDataFromSettings(
                instance, 0, "0c18", ConfigurableFanMode.FanModeCustom, temps, percents, 0, 0, 0, false));
            Thread.Sleep(1500); // fan and pump changes are written together after a 200 ms pause

            await component.Accept(recorder);
            Assert.Equal((byte)PlatinumDevicePumpMode.Performance, recorder.Last(instance, PlatinumDeviceSensorType.PumpMode)[0]);
            // The temperatures are whole numbers, so casting them to byte gives exactly 30, 32 …
            // 42, which must match what the cooler stored for fan 0.
            Assert.Equal(temps.Select(t => (byte)t), cooler.FanCurveTemperatures(0));
            // The fan index is a second path element and matches the index 0 the curve was sent
            // to.
            Assert.True(ByteDataDeserializer.ConvertUInt16FromBytes(recorder.Last(instance, PlatinumDeviceSensorType.FanSpeed, PlatinumDeviceFanIndexType.Index0)) > 0);
        }

        [Fact]
        public async Task HardwareLedModeIsWrittenToTheCooler()
        {
            var preferences = new PlatinumDeviceLedPreferences
            {
                FanType = PlatinumCoolerFanType.LL,
                EffectType = PlatinumDeviceLedEffectType.ColorPulse,
                ColorMode = PlatinumDeviceLedColorMode.Alternating,
                Speed = PlatinumDeviceLedEffectSpeed.Medium,
                Brightness = 100,
                Colors = new[] { new RgbColor(255, 0, 0), new RgbColor(0, 0, 255) }
            };
            // No Accept follows and the assertions read the cooler directly, so the write must be
            // complete when ProcessControlData returns.
            await component.ProcessControlData(PlatinumCoolerCommunicationDataHelper.CreateSingleCommandData(
                instance, PlatinumDeviceCommandType.HardwareLed, preferences.ConvertToBytes()));

            Assert.Equal(1, cooler.LedCyclesCount);
            Assert.Equal(100, cooler.LedBrightness);
            // The alternating pulse lists the colours last first: blue, dark, red, dark (BGR).
            Assert.Equal(new byte[] { 255, 0, 0, 0, 0, 0, 0, 0, 255 }, cooler.PaletteColors.Take(9));
        }

        [Fact]
        public async Task FirmwareUploadReachesOneHundredPercent()
        {
            // The fixed seed gives the same 1000-byte image on every run.
            var image = new byte[1000];
            new Random(4).NextBytes(image);
            // Only the first two bytes are set by hand, and the final assertion expects the
            // version reported after the upload to follow from them.
            image[0] = 0x13;
            image[1] = 0x05;
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, image);

            // The control data carries only the file path, so the file is deleted only after the
            // upload has returned.
            await component.ProcessControlData(PlatinumCoolerCommunicationDataHelper.CreateFirmwareUpdateCommunicationData(instance, path));
            File.Delete(path);

            Assert.Equal(100, cooler.FirmwareProgress);
            // No Accept has run yet, so this percentage arrived through the recorder in its
            // communicator role.
            Assert.Equal(new byte[] { 100 }, recorder.Last(instance, PlatinumDeviceSensorType.FirmwarePercentage));
            await component.Accept(recorder);
            Assert.Equal("1.03.05", ByteDataDeserializer.ConvertStringFromBytes(recorder.Last(instance, PlatinumDeviceSensorType.FirmwareVersion)));
        }

        [Fact]
        public async Task ReplyWithWrongCrcIsRefused()
        {
            Thread.Sleep(1100); // past the 1 s in which the last reply is reused
            cooler.CorruptNextReply();
            await component.Accept(recorder);
            // Null shows that the visit after the corrupted reply reported no temperature at all,
            // not even an older one.
            Assert.Null(recorder.Last(instance, PlatinumDeviceSensorType.Temperature));

            Thread.Sleep(1100); // the refused reply is not read again
            await component.Accept(recorder);
            // A later poll past the reuse window gets a valid reply again.
            Assert.NotNull(recorder.Last(instance, PlatinumDeviceSensorType.Temperature));
        }

        private class Recorder : ISensorVisitor, IPlatinumDeviceCommunicator
        {
            private readonly List<DeviceCommunicationData> data = new List<DeviceCommunicationData>();

            public IReadableSettings Settings
            {
                get { return null; }
            }

            public void Visit(params DeviceCommunicationData[] items)
            {
                // Locked because the component may report from other threads while a test reads
                // through Last, which takes the same lock.
                lock (data)
                {
                    data.AddRange(items);
                }
            }

            public void SendVisitData(params DeviceCommunicationData[] items)
            {
                Visit(items);
            }

            public byte[] Last(DeviceInstance device, params Enum[] path)
            {
                lock (data)
                {
                    long token = Parser.CreateToken(path).PathCode;
                    var found = data.Where(d => d.DeviceInfo == device && d.DevicePathToken.PathCode == token).ToList();
                    // Returns null when nothing matches. With several matches the latest added
                    // wins, for example the reading from the second of two visits.
                    return found.Count == 0 ? null : found.Last().Data;
                }
            }
        }
    }
}
