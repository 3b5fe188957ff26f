/*
 * Tests the HID devices component against a process-wide list of simulated devices, and also the
 * HID mock component. The static constructor registers one cooler, one power supply and one
 * further PSU once per process. The instance constructor installs the device list before each
 * test, since xUnit builds a new instance for every test. Tests visit the component, find readings
 * with CollectingVisitor.Find by serial number and path enums, send control data from the helpers,
 * and visit again to compare. The collection attribute keeps every test that uses the list running
 * one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.Coolit;
using CyvaVan.Common.DevicesDefinitions.Ixsavo;
using CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Coolit;
using CyvaVan.Common.Shared.DataSerialization.Ixsavo;
using CyvaVan.Common.Shared.DataSerialization.PowerSupplyUnit;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Module.HidDevices;
using CyvaVan.Module.HidDevices.Coolit;
using CyvaVan.Module.HidDevices.Mocks;
using HidFamilies;
using Xunit;

namespace CyvaVan.Tests
{
    // The HID provider's device list is process-wide: tests that set it run one after another.
    [Collection("HID device list")]
    public class HidDevicesTests
    {
        /// <summary>
        /// Internal so other test classes can reuse it. It uses a plain list, so it suits only one
        /// visiting thread at a time.
        /// </summary>
        internal class CollectingVisitor : ISensorVisitor
        {
            public readonly List<DeviceCommunicationData> Data = new List<DeviceCommunicationData>();

            public IReadableSettings Settings => null;

            public void Visit(params DeviceCommunicationData[] data)
            {
                Data.AddRange(data);
            }

            public DeviceCommunicationData Find(string serial, BaseDevicePathTokenParser parser, params Enum[] path)
            {
                // Matches the serial and every enum in the path, each compared with the token's
                // value for that enum's type; an empty path matches any entry with the serial.
                // Last is used so that after a second Accept the newest reading wins. It throws if
                // nothing matches.
                return Data.Last(d => d.DeviceInfo.SerialNumber == serial && path.All(p => parser.GetEnumValue(d.DevicePathToken, p.GetType()).Equals(p)));
            }
        }

        static HidDevicesTests()
        {
            // Runs once before the class is first used, so the three devices are registered a
            // single time for all tests.
            HidFamilyStandIns.AddCoolit(CoolitModel.H100i, "coolit-1");
            HidFamilyStandIns.AddPowerSupplyUnit(Pids.PsuHx850i, "hx-1");
            HidFamilyStandIns.AddIxsavo("ixsavo-1");
        }

        public HidDevicesTests()
        {
            // Installs the list again before each test, since every test gets a new instance.
            StandInDeviceList.Install();
        }

        [Fact]
        public void ComponentFindsStandInDevicesAndReportsTheirSensors()
        {
            var visitor = new CollectingVisitor();
            new HidDevicesComponent().Accept(visitor).Wait();

            var fan = visitor.Find("coolit-1", CoolitPathTokenParser.Instance, CoolitSensorType.FanRpm, CoolitSensorAddress.Port1);
            Assert.Equal("0c043c", fan.DeviceInfo.DeviceTypeInfo.Pid);
            Assert.Equal(DeviceType.Coolit, DeviceTypeDetector.GetDeviceType(fan.DeviceInfo));
            Assert.InRange(ByteDataDeserializer.ConvertIntFromBytes(fan.Data), 400, 2000);
            var volts = visitor.Find("hx-1", PowerSupplyUnitPathTokenParser.Instance, PowerSupplyUnitSensorType.OutputVoltage, PowerSupplyUnitPageAddress.Output3V);
            Assert.InRange(ByteDataDeserializer.ConvertDoubleFromBytes(volts.Data), 3.2, 3.4);
            var name = visitor.Find("hx-1", PowerSupplyUnitPathTokenParser.Instance, PowerSupplyUnitSensorType.ManufacturersModel);
            Assert.Equal("HX850i", ByteDataDeserializer.ConvertStringFromBytes(name.Data));
            var ixsavoFan = visitor.Find("ixsavo-1", IxsavoPsuPathTokenParser.Instance, IxsavoPsuSensorType.FanRpm);
            Assert.InRange(ByteDataDeserializer.ConvertDoubleFromBytes(ixsavoFan.Data), 600, 1200);
        }

        [Fact]
        public void FanSettingReachesTheDeviceAndIsReadBack()
        {
            var component = new HidDevicesComponent();
            var visitor = new CollectingVisitor();
            component.Accept(visitor).Wait();
            // Only the device is needed here; the setting below is addressed to it.
            var device = visitor.Find("coolit-1", CoolitPathTokenParser.Instance, CoolitSensorType.FanRpm).DeviceInfo;

            var setting = new ConfigurableFanSetting { Sensor = new SensorInstance(device, "Fan #1"), FanMode = ConfigurableFanMode.FanModeFixed, Percentage = 60 };
            // A fixed 60 percent on Port0 must read back as exactly 1200 on the next pass.
            component.ProcessControlData(CoolitCommunicationDataHelper.CreateFanCommunicationDataFromSettings(CoolitSensorAddress.Port0, setting)).Wait();
            component.Accept(visitor).Wait();

            // Find returns the second pass's reading, because it takes the last match.
            var fan = visitor.Find("coolit-1", CoolitPathTokenParser.Instance, CoolitSensorType.FanRpm, CoolitSensorAddress.Port0);
            Assert.Equal(1200, ByteDataDeserializer.ConvertIntFromBytes(fan.Data));
        }

        [Fact]
        public void SettingTheDeviceRefusesThrows()
        {
            var visitor = new CollectingVisitor();
            var component = new HidDevicesComponent();
            component.Accept(visitor).Wait();
            var device = visitor.Find("hx-1", PowerSupplyUnitPathTokenParser.Instance, PowerSupplyUnitSensorType.FanSpeed).DeviceInfo;

            // Builds a FanPower control of 150, sent as one byte, for the power supply, which
            // rejects it.
            var data = new DeviceCommunicationDataFactory(device, PowerSupplyUnitPathTokenParser.Instance).CreateData((byte)150, PowerSupplyUnitControllerType.FanPower);
            // GetAwaiter().GetResult() rethrows the task's own exception rather than an
            // AggregateException, so the IOException can be matched directly.
            Assert.Throws<IOException>(() => component.ProcessControlData(data).GetAwaiter().GetResult());
        }

        [Fact]
        public void MockGivesTheTestModeDevicesAndTakesTheirSettings()
        {
            var mock = new HidDeviceComponentMock();
            mock.AddFakeHXPowerSupplyUnit(2);
            mock.AddFakeIxsavoDevice();
            mock.AddFakeCoolitDevices(new[] { CoolitModel.EliteAcPump, CoolitModel.EliteAcPumpH150i });
            var visitor = new CollectingVisitor();
            mock.Accept(visitor).Wait();
            // 2 power supplies + 1 further PSU + 2 coolers make 5 distinct devices.
            Assert.Equal(5, visitor.Data.Select(d => d.DeviceInfo).Distinct().Count());

            var psu = visitor.Find("FakeHid1", PowerSupplyUnitPathTokenParser.Instance, PowerSupplyUnitSensorType.FanSpeed).DeviceInfo;
            var setting = new ConfigurableFanSetting { Sensor = new SensorInstance(psu, "Fan"), FanMode = ConfigurableFanMode.FanModeFixed, Percentage = 50 };
            // The helper yields several control messages for one setting; each is applied in turn.
            foreach (var data in PSUCommunicationDataHelper.CreatePowerSupplyUnitFanCommunicationDataFromSettings(setting))
            {
                mock.ProcessControlData(data).Wait();
            }

            mock.Accept(visitor).Wait();
            // A fixed 50 percent must read back as a fan speed of 900 on the next pass.
            Assert.Equal(900, ByteDataDeserializer.ConvertDoubleFromBytes(visitor.Find("FakeHid1", PowerSupplyUnitPathTokenParser.Instance, PowerSupplyUnitSensorType.FanSpeed).Data));
        }
    }
}
