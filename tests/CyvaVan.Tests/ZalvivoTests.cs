/*
 * These tests drive the component the way the service does and check what it reports back. Read
 * raises device arrival and then collects every report into a fresh RecordingVisitor. Control data
 * is either built by Control or passed raw to ProcessControlData, and a later Read checks its
 * effect. RecordingVisitor.Value picks the last report whose device and path-token enums match,
 * and ByteDataDeserializer decodes its bytes.
 */
using System.Linq;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.Zalvivo;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Flextronics;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Devices.Zalvivo;
using CyvaVan.Devices.Zalvivo.Core;
using CyvaVan.Devices.Zalvivo.Factories;
using Xunit;

namespace CyvaVan.Tests
{
    /// <summary>
    /// FlextronicsDeviceComponent on the SiUSBXp stand-in: an AX1500i behind dongle 1c02 and an AX860i
    /// behind dongle 1c00.
    /// </summary>
    [Collection("SiUSBXp")]
    public class ZalvivoTests
    {
        /// <summary>
        /// The same parser builds control tokens in Control and reads recorded tokens in the
        /// assertions, so both sides use one token layout.
        /// </summary>
        private static readonly FlextronicsPathTokenParser Parser = FlextronicsPathTokenParser.Instance;

        /// <summary>
        /// Reports are matched to these instances with Equals on DeviceInfo, so they must equal
        /// what the component reports.
        /// </summary>
        private static readonly DeviceInstance Ax1500i = new DeviceInstance("1c02", "1b1c", "AXI1500");

        private static readonly DeviceInstance Ax860i = new DeviceInstance("1c00", "1b1c", "AXI0860");

        /// <summary>
        /// xUnit makes a new class instance for each test, so each test gets its own component.
        /// </summary>
        private readonly FlextronicsDeviceComponent component = new FlextronicsDeviceComponent(new FlextronicsDeviceFactory());

        private async Task<RecordingVisitor> Read()
        {
            // Arrival runs before Accept so that devices are found before they are visited.
            await component.OnDeviceArrival();
            // A new visitor per pass keeps only this pass's reports, so counts and last values are
            // not mixed with earlier reads.
            var visitor = new RecordingVisitor();
            await component.Accept(visitor);
            return visitor;
        }

        private Task Control<T>(DeviceInstance device, T value, params System.Enum[] path)
        {
            // The factory turns the value and the path enums into one data item for the given
            // device.
            return component.ProcessControlData(new DeviceCommunicationDataFactory(device, Parser).CreateData(value, path));
        }

        [Fact]
        public async Task PowerSuppliesAreFoundAndRead()
        {
            var seen = await Read();

            Assert.Equal("AX1500i", ByteDataDeserializer.ConvertStringFromBytes(seen.Value(Parser, Ax1500i, FlextronicsSensorType.DeviceModel)));
            Assert.Equal("AX860i", ByteDataDeserializer.ConvertStringFromBytes(seen.Value(Parser, Ax860i, FlextronicsSensorType.DeviceModel)));
            Assert.InRange(ByteDataDeserializer.ConvertDoubleFromBytes(seen.Value(Parser, Ax1500i, FlextronicsSensorType.VoltageOut, FlextronicsPageType.Plus12V)), 11.9, 12.2);
            Assert.InRange(ByteDataDeserializer.ConvertDoubleFromBytes(seen.Value(Parser, Ax1500i, FlextronicsSensorType.PowerOutTotal)), 250, 390);
            // This counts every Current12V report in a single pass: 12 for the AX1500i and 8 for
            // the AX860i.
            Assert.Equal(12, seen.Data.Count(d => d.DeviceInfo.Equals(Ax1500i) && Parser.GetEnumValue<FlextronicsSensorType>(d.DevicePathToken) == FlextronicsSensorType.Current12V));
            Assert.Equal(8, seen.Data.Count(d => d.DeviceInfo.Equals(Ax860i) && Parser.GetEnumValue<FlextronicsSensorType>(d.DevicePathToken) == FlextronicsSensorType.Current12V));
        }

        [Fact]
        public async Task FanPowerAndOverCurrentLimitAreApplied()
        {
            // The devices must be found before any control data is sent to them.
            await Read();
            // The fan mode is switched to Manual before a fixed power of 60 is sent as a byte.
            await Control(Ax1500i, FlextronicsNativeFanModeType.Manual, FlextronicsControllerType.FanMode);
            await Control(Ax1500i, (byte)60, FlextronicsControllerType.FanPower);
            await Control(Ax1500i, 30, FlextronicsControllerType.Output12VOverCurrentLimit, FlextronicsOutput12VIndexType.PCIE2);
            // A second read with a new visitor shows the state after the three controls.
            var seen = await Read();

            // Manual power 60 is expected to read back as a fan speed of 1200.
            Assert.Equal(1200, ByteDataDeserializer.ConvertDoubleFromBytes(seen.Value(Parser, Ax1500i, FlextronicsSensorType.FanSpeed)));
            Assert.Equal(30, ByteDataDeserializer.ConvertDoubleFromBytes(seen.Value(Parser, Ax1500i, FlextronicsSensorType.Output12VOverCurrentLimit, FlextronicsOutput12VIndexType.PCIE2)));
            Assert.True(ByteDataDeserializer.ConvertBooleanFromBytes(seen.Value(Parser, Ax1500i, FlextronicsSensorType.Output12VOverCurrentPotectionEnabled, FlextronicsOutput12VIndexType.PCIE2)));
        }

        [Fact]
        public async Task FullSpeedIsKeptWhileAFanCurveTemperatureArrives()
        {
            await Read();
            await component.SetAllFans100Percents();
            // Temperature 35 on the curve 30..80 C -> 40..90 %.
            var curve = new byte[] { 0, 1, 35, 30, 40, 50, 60, 70, 80, 40, 50, 60, 70, 80, 90 };
            // The curve is sent as raw bytes under the external fan temperature token.
            await component.ProcessControlData(new DeviceCommunicationData(Ax1500i, Parser.CreateToken(ExternalTemperatureSetting.Fan), curve));
            await Read();
            // Only this second pass after the curve is checked.
            var seen = await Read();
            // The mode goes back to Normal before the assertion runs.
            await Control(Ax1500i, FlextronicsNativeFanModeType.Normal, FlextronicsControllerType.FanMode);

            // 2000 is expected, the full-speed reading, not a speed taken from the curve.
            Assert.Equal(2000, ByteDataDeserializer.ConvertDoubleFromBytes(seen.Value(Parser, Ax1500i, FlextronicsSensorType.FanSpeed)));
        }

        [Fact]
        public async Task AnOutputTheSupplyLacksIsRefusedWithAnErrorAck()
        {
            await Read();
            // Any exception type is accepted here because the error may come wrapped in an
            // AggregateException.
            var error = await Assert.ThrowsAnyAsync<System.Exception>(() => Control(Ax860i, 30, FlextronicsControllerType.Output12VOverCurrentLimit, FlextronicsOutput12VIndexType.PCIE9));
            // A flattened AggregateException must hold exactly one inner exception, and that
            // exception must be a ZalvivoACKException.
            var ack = Assert.IsType<ZalvivoACKException>(error is System.AggregateException a ? a.Flatten().InnerExceptions.Single() : error);
            Assert.Equal(ZalvivoACKStatus.FAIL, ack.Status);
        }
    }
}
