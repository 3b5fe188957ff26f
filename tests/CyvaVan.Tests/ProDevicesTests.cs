/*
 * Tests the Pro devices module through ProDevicesComponent on StandInProDevice objects placed in a
 * StandInDeviceList, which replaces the static HidDeviceCachedProvider.DeviceList. Each test gets
 * a fresh Barbuda device and a component whose communicator drops everything it is sent. A Visitor
 * gathers what is reported during Accept and firmware updates. Control tests build their message
 * through Control, which visits once to learn the device instance, clears the gathered data and
 * wraps the payload with an enum path token. Results are checked either from the visitor by path
 * or directly from the device object's LED, bootloader and firmware state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Module.Common.HID;
using CyvaVan.Module.ProDevices;
using CyvaVan.Stubs.HidDevices;
using Xunit;

namespace CyvaVan.Tests
{
    /// <summary>
    /// The Pro devices module as the service joins it (ProDevicesComponent, family component, device) on a
    /// stand-in Barbuda controller listed in 017's HID device list. The collection's fixture runs the
    /// tests as the link service, which uses every device.
    /// </summary>
    [Collection("SiUSBXp")]
    public class ProDevicesTests
    {
        /// <summary>
        /// One serial serves both the normal identity and, in the firmware test, the bootloader
        /// identity of the same device.
        /// </summary>
        private const string HidSerial = "SN0C10";

        private readonly StandInProDevice device = new StandInProDevice(BarbudaDeviceDefinition.DistinguishInfo, BarbudaDeviceDefinition.BootloaderDistinguishInfo, HidSerial);
        /// <summary>
        /// Communicator discards pushes, so only data given to a visitor through Accept or
        /// UpdateFirmware reaches the tests.
        /// </summary>
        private readonly ProDevicesComponent component = new ProDevicesComponent(new Communicator(), null);
        private readonly Visitor visitor = new Visitor();

        public ProDevicesTests()
        {
            var list = new StandInDeviceList();
            list.Add(this.device);
            // The provider's list is static and each constructor overwrites it, so only this
            // test's devices are listed.
            HidDeviceCachedProvider.DeviceList = list;
            this.component.RegisterGroups(new Groups());
            // Blocks because constructors cannot await, and every test assumes the Barbuda
            // controller is already known.
            this.component.OnDeviceArrival().Wait();
        }

        [Fact]
        public async Task BarbudaControllerIsFound()
        {
            await this.component.Accept(this.visitor);

            // Barbuda is the only listed device here, so the first firmware record belongs to it.
            var firmware = this.visitor.Find(ProDeviceSensorType.FirmwareVersion);
            Assert.Equal(BarbudaDeviceDefinition.DistinguishInfo, firmware.DeviceInfo.DeviceTypeInfo);
            Assert.Equal("0.9.212", firmware.Data.ConvertStringFromBytes());
        }

        [Fact]
        public async Task SensorsReachTheVisitor()
        {
            await this.component.Accept(this.visitor);

            Assert.Equal(new byte[] { 2, 2, 2, 1, 0, 0 }, this.visitor.Find(ProDeviceSensorType.FansState).Data);
            // All matches any record whose path holds FanSpeed, whatever its fan index, so this
            // counts every reported speed.
            Assert.Equal(4, this.visitor.All(ProDeviceSensorType.FanSpeed).Count());
            Assert.InRange(this.visitor.Find(ProDeviceSensorType.Temperature).Data.ConvertDoubleFromBytes(), 28.0, 40.0);
            Assert.InRange(this.visitor.Find(ProDeviceSensorType.Voltage, ProDeviceVoltageIndexType.Voltage12V).Data.ConvertDoubleFromBytes(), 12.0, 12.1);
        }

        [Fact]
        public async Task FanPowerSettingChangesTheReportedSpeed()
        {
            // Fan index 1 is set to 100 percent power.
            await this.component.ProcessControlData(this.Control(new byte[] { 100 }, ProDeviceFanIndexType.Index1, ProDeviceControllerType.FanPower));
            // Waits 1.5 s so the following visit reads the speed after the setting was sent.
            await Task.Delay(1500);
            await this.component.Accept(this.visitor);

            Assert.InRange(this.visitor.Find(ProDeviceSensorType.FanSpeed, ProDeviceFanIndexType.Index1).Data.ConvertUInt16FromBytes(), 1900, 2000);
        }

        [Fact]
        public async Task LedModeReachesTheDevice()
        {
            var red = new LedStripGroup { Mode = LedStripGroupMode.Static, ColorFirst = new RgbColor(255, 0, 0) };
            // The first message turns on RGBLedFan at full brightness with one static red group.
            // The second sets the mode Off with no groups. Both are sent together as one control
            // message.
            var first = ProDeviceCommunicationDataHelper.CreateLedCommunicationDataFromSettings(new LedStripGeneralSettings { LedStripMode = LedStripMode.RGBLedFan, Brightness = 100 }, new List<LedStripGroup> { red });
            var second = ProDeviceCommunicationDataHelper.CreateLedCommunicationDataFromSettings(new LedStripGeneralSettings { LedStripMode = LedStripMode.Off }, new List<LedStripGroup>());

            await this.component.ProcessControlData(this.Control(first.Concat(second).ToArray(), ProDeviceControllerType.Led));

            // Reads index 0 of the device's LED state, which must be in preset mode and hold a
            // single group.
            Assert.Equal((byte)ProDeviceLedMode.Preset, this.device.GetLedMode(0));
            var group = Assert.Single(this.device.GetLedGroups(0));
            // In the stored group, byte 2 holds the group mode and bytes 7 to 9 the first colour,
            // here 255, 0, 0 for red.
            Assert.Equal((byte)LedStripGroupMode.Static, group[2]);
            Assert.Equal(new byte[] { 255, 0, 0 }, group.Skip(7).Take(3).ToArray());
        }

        [Fact]
        public async Task CrystalRingAndIlluminationTakeOneAndFiveLeds()
        {
            // The Crystal device replaces the Barbuda in the list, and a second arrival call lets
            // the component find it.
            var crystal = new StandInProDevice(CrystalDeviceDefinition.DistinguishInfo, CrystalDeviceDefinition.BootloaderDistinguishInfo, "SN0C1A");
            var list = new StandInDeviceList();
            list.Add(crystal);
            HidDeviceCachedProvider.DeviceList = list;
            await this.component.OnDeviceArrival();
            await this.component.Accept(this.visitor);
            // The visitor may also hold Barbuda records, so the Crystal instance is picked by its
            // distinguishing info.
            var instance = this.visitor.All(ProDeviceSensorType.FirmwareVersion).First(d => d.DeviceInfo.DeviceTypeInfo.Equals(CrystalDeviceDefinition.DistinguishInfo)).DeviceInfo;
            var ring = new LedStripGroup { Type = LedStripGroupType.CrystalLogoLed, Mode = LedStripGroupMode.Static, ColorFirst = new RgbColor(255, 0, 0) };
            var illumination = new LedStripGroup { Type = LedStripGroupType.CrystalIoLed, Mode = LedStripGroupMode.Static, ColorFirst = new RgbColor(0, 0, 255) };
            // The ring goes before the illumination, so groups[0] is the ring and groups[1] the
            // illumination.
            var data = ProDeviceCommunicationDataHelper.CreateLedCommunicationDataFromSettings(new LedStripGeneralSettings { LedStripMode = LedStripMode.RGBLedFan, Brightness = 100 }, new List<LedStripGroup> { ring, illumination })
                .Concat(ProDeviceCommunicationDataHelper.CreateLedCommunicationDataFromSettings(new LedStripGeneralSettings { LedStripMode = LedStripMode.Off }, new List<LedStripGroup>()));

            await this.component.ProcessControlData(new DeviceCommunicationData(instance, ProDevicePathTokenParser.Instance.CreateToken(ProDeviceControllerType.Led), data.ToArray()));

            var groups = crystal.GetLedGroups(0);
            // Only the first two bytes of each stored group are checked: 0, 1 for the ring and 1,
            // 5 for the illumination, in line with the one and five LEDs of the test's name.
            Assert.Equal(new byte[] { 0, 1 }, groups[0].Take(2).ToArray());
            Assert.Equal(new byte[] { 1, 5 }, groups[1].Take(2).ToArray());
        }

        [Fact]
        public async Task FirmwareUpdateOfTheBootloaderReportsProgressTo100()
        {
            var image = Path.GetTempFileName();
            File.WriteAllBytes(image, Enumerable.Range(1, 100).Select(i => (byte)i).ToArray());
            // The payload is empty, and the command alone sends the device into its bootloader, as
            // the next assertion checks.
            await this.component.ProcessControlData(this.Control(new byte[0], ProDeviceControllerType.StartFirmwareUpdate));
            Assert.True(this.device.InBootloader);
            // The HID list is read again once its cached scan (900 ms) is out of date.
            await Task.Delay(1000);

            // Addresses the bootloader identity with the same serial. The payload is the image's
            // path serialized to bytes, so the file has to exist until UpdateFirmware returns.
            var data = new DeviceCommunicationData(new DeviceInstance(BarbudaDeviceDefinition.BootloaderDistinguishInfo, HidSerial), ProDevicePathTokenParser.Instance.CreateToken(ProDeviceControllerType.StartFirmwareUpdate), ByteDataSerializer.ConvertToBytes(image));
            await this.component.UpdateFirmware(data, this.visitor);
            File.Delete(image);

            // Every Percents record the visitor received during the update, in arrival order.
            var progress = this.visitor.All(ProDeviceFirmwareUpdateProgressType.Percents).Select(d => d.Data.ConvertIntFromBytes()).ToList();
            Assert.Equal(100, progress.Last());
            // A list equals its sorted copy only when it never decreases: 10, 40, 100 passes, but
            // 10, 40, 30 fails.
            Assert.Equal(progress.OrderBy(p => p), progress);
            Assert.Equal("1.2.3", this.device.FirmwareVersion);
        }

        [Fact]
        public async Task DeviceRefusalOfASettingIsRaised()
        {
            // The device refuses a power of 150, so ProcessControlData must throw. ThrowsAnyAsync
            // accepts any exception type.
            var error = await Assert.ThrowsAnyAsync<Exception>(() => this.component.ProcessControlData(this.Control(new byte[] { 150 }, ProDeviceFanIndexType.Index0, ProDeviceControllerType.FanPower)));

            Assert.Contains("Status code is 12h", error.Message);
        }

        private DeviceCommunicationData Control(byte[] data, params Enum[] path)
        {
            // Wait is used because the helper is synchronous. The visit reveals the instance the
            // component uses for the Barbuda device.
            this.component.Accept(this.visitor).Wait();
            var instance = this.visitor.Find(ProDeviceSensorType.FirmwareVersion).DeviceInfo;
            // Find takes the first match, so clearing keeps readings from this visit from being
            // found instead of those reported after the control message.
            this.visitor.Data.Clear();
            return new DeviceCommunicationData(instance, ProDevicePathTokenParser.Instance.CreateToken(path), data);
        }

        private class Visitor : ISensorVisitor
        {
            public readonly List<DeviceCommunicationData> Data = new List<DeviceCommunicationData>();

            public IReadableSettings Settings => null;

            public void Visit(params DeviceCommunicationData[] data)
            {
                lock (this.Data)
                {
                    this.Data.AddRange(data);
                }
            }

            public IEnumerable<DeviceCommunicationData> All(params Enum[] path)
            {
                var parser = ProDevicePathTokenParser.Instance;
                // A record matches when, for each enum in path, the token's value of that enum
                // type equals it. Path elements not listed, such as a fan index, match anything.
                return this.Data.Where(d => path.All(p => parser.GetEnumValue(d.DevicePathToken, p.GetType()).Equals(p)));
            }

            public DeviceCommunicationData Find(params Enum[] path)
            {
                // First throws when nothing matches, which fails the test instead of returning
                // null.
                return this.All(path).First();
            }
        }

        /// <summary>
        /// Groups with no members over settings the user has not changed.
        /// </summary>
        private class Groups : IGroupsService
        {
            public IReadableSettings Settings { get; } = new ReadableSettingsFake();

            public GroupSetting GetGroupSetting(SensorInstance sensor) => null;

            public double GetGroupTemperature(SensorInstance tempSource) => 0;

            public IEnumerable<SensorInstance> GetTempSensorsForParent(DeviceInstance device) => Enumerable.Empty<SensorInstance>();

            public void SetOrUpdateGroupTemperature(SensorInstance tempSource, double tempValue)
            {
            }
        }

        private class Communicator : IProDeviceCommunicationProvider
        {
            public void SendLedColorData(DeviceCommunicationData[] data)
            {
            }

            public void SendVisitData(DeviceCommunicationData[] data)
            {
            }
        }
    }
}
