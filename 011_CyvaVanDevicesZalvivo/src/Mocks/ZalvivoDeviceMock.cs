/*
 * Stands in for an AX1500i power supply behind IZalvivoDevice, acting as both its own sensor
 * reader and its own controller writer. Settings written through the setters go into a MockState
 * that every mock built for the same DeviceInstance shares, so a new mock for that instance reads
 * back what an earlier one wrote. Live readings pass a nominal value and a deviation to
 * DeviationGenerator.Generate. Limits, fan settings, model and firmware come back exactly.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.Zalvivo;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Devices.Zalvivo.Interface;

namespace CyvaVan.Devices.Zalvivo.Mocks
{
    /// <summary>
    /// Fake AX1500i. Its settings are kept per instance across device objects, as on a real unit;
    /// the fan speed follows the fan power, and the output readings vary a little on each read.
    /// </summary>
    public class ZalvivoDeviceMock : IZalvivoDevice, ISensorReader, IControllerWriter
    {
        /// <summary>
        /// Full-scale fan speed that GetFanSpeed scales by the fan power percentage in manual mode.
        /// </summary>
        private const int MaxFanRpm = 2000;

        /// <summary>
        /// Shared by every mock in the process and keyed by instance; GetOrAdd creates a state with
        /// its defaults the first time an instance is seen, and a later mock for the same instance
        /// gets that existing state.
        /// </summary>
        private static readonly ConcurrentDictionary<DeviceInstance, MockState> States = new ConcurrentDictionary<DeviceInstance, MockState>();

        private readonly MockState state;

        public ZalvivoDeviceMock(DeviceInstance instance)
        {
            Instance = instance;
            state = States.GetOrAdd(instance, i => new MockState());
        }

        public DeviceInstance Instance { get; private set; }

        public ISensorReader SensorReader => this;

        public IControllerWriter ControllerWriter => this;

        public string Model => FlextronicsDeviceDefinition.AX1500i;

        public Task UpdateInfo(IGroupsService groupsService)
        {
            return CompletedTask.Empty;
        }

        public void SetAllFans100Percents(bool value)
        {
        }

        public Task ProcessExternalTemperatureData(DeviceCommunicationData data)
        {
            return CompletedTask.Empty;
        }

        public void Dispose()
        {
        }

        public Task<double> GetVoltageVbus() => Value(390, 2);

        public Task<double> GetVoltageIn() => Value(230, 1);

        public Task<double> GetCurrentIn() => Value(1.5, 0.1);

        public Task<double> GetPowerIn() => Value(345, 5);

        /// <summary>
        /// The page-less readers use the page last stored by SetPage, so they follow the most
        /// recent SetPage call.
        /// </summary>
        public Task<double> GetVoltageOut() => GetVoltageOut(state.Page);

        public Task<double> GetCurrentOut() => GetCurrentOut(state.Page);

        public Task<double> GetPowerOut() => GetPowerOut(state.Page);

        public Task<double> GetVoltageOut(FlextronicsPageType page) => Value(NominalVoltage(page), 0.05);

        public Task<double> GetCurrentOut(FlextronicsPageType page) => Value(page == FlextronicsPageType.Plus12V ? 25 : 3, 0.5);

        /// <summary>
        /// Voltage and current are drawn separately and multiplied, so on the 12 V page the result
        /// is about 12 × 25 = 300 and moves with both draws.
        /// </summary>
        public async Task<double> GetPowerOut(FlextronicsPageType page) => await GetVoltageOut(page) * await GetCurrentOut(page);

        public Task<double> GetPMBusTotalPower() => Value(320, 5);

        public Task<double> Get12VOutputCurrent(byte index) => Value(2, 0.2);

        public Task<double> Get12VOutputPower(byte index) => Value(24, 2);

        /// <summary>
        /// An output whose limit was never set reports 40; limits are stored as int and come back
        /// as double.
        /// </summary>
        public Task<double> Get12VOutputOverCurrentLimit(byte index) => Task.FromResult(state.OverCurrentLimits.TryGetValue(index, out int limit) ? limit : 40.0);

        /// <summary>
        /// Reports false until a setter has marked the output enabled.
        /// </summary>
        public Task<bool> Get12VOutputOverCurrentPotectionEnabled(byte index) => Task.FromResult(state.OverCurrentEnabled.TryGetValue(index, out bool enabled) && enabled);

        /// <summary>
        /// These limits are exact, with no deviation: 12 V gives 14.4, and the −12 V page gives
        /// −14.4.
        /// </summary>
        public Task<double> GetOverVoltageFaultLimitOut(FlextronicsPageType page) => Task.FromResult(NominalVoltage(page) * 1.2);

        /// <summary>
        /// At 0.8 times nominal, 12 V gives 9.6 and 3.3 V gives 2.64.
        /// </summary>
        public Task<double> GetUnderVoltageFaultLimitOut(FlextronicsPageType page) => Task.FromResult(NominalVoltage(page) * 0.8);

        /// <summary>
        /// Each sensor sits 5 degrees above the one before it, so the enum value 2 gives about 50.
        /// </summary>
        public Task<double> GetTemperature(FlextronicsTemperatureType temperature) => Value(40 + (int)temperature * 5, 0.5);

        public Task<string> GetDeviceModel() => Task.FromResult(Model);

        public Task<string> GetFirmwareVersion() => Task.FromResult("1.4.12");

        public Task<bool> IsSingleRailCompatible() => Task.FromResult(true);

        public Task<byte> GetFanPower() => Task.FromResult(state.FanPower);

        public Task<FlextronicsNativeFanModeType> GetFanMode() => Task.FromResult(state.FanMode);

        /// <summary>
        /// In manual mode the speed follows the stored power; for example, power 40 gives about
        /// 2000 × 40 / 100 = 800 rpm. In every other mode the speed centers on 0.
        /// </summary>
        public Task<double> GetFanSpeed() => Value(state.FanMode == FlextronicsNativeFanModeType.Manual ? MaxFanRpm * state.FanPower / 100.0 : 0, 10);

        public Task SetPage(FlextronicsPageType page)
        {
            state.Page = page;
            return CompletedTask.Empty;
        }

        public Task SetFanPower(byte value)
        {
            state.FanPower = value;
            return CompletedTask.Empty;
        }

        public Task SetFanMode(FlextronicsNativeFanModeType mode)
        {
            state.FanMode = mode;
            return CompletedTask.Empty;
        }

        public Task SetOutputOverVoltageLimit(FlextronicsPageType page, int value)
        {
            return CompletedTask.Empty;
        }

        public Task Set12VOutputOverCurrentPotectionEnabled(byte index, bool enabled)
        {
            state.OverCurrentEnabled[index] = enabled;
            return CompletedTask.Empty;
        }

        /// <summary>
        /// Setting a limit also turns protection on for that output, so the enabled reader then
        /// returns true.
        /// </summary>
        public Task Set12VOutputOverCurrentLimit(byte index, int value)
        {
            state.OverCurrentLimits[index] = value;
            state.OverCurrentEnabled[index] = true;
            return CompletedTask.Empty;
        }

        public Task SetOCPMode(FlextronicsOCPMode enabled)
        {
            return CompletedTask.Empty;
        }

        /// <summary>
        /// Any page not listed, Plus12V included, is treated as 12 V.
        /// </summary>
        private static double NominalVoltage(FlextronicsPageType page)
        {
            switch (page)
            {
                case FlextronicsPageType.Plus5V:
                case FlextronicsPageType.Plus5Vsb:
                    return 5;
                case FlextronicsPageType.Plus3Dot3V:
                    return 3.3;
                case FlextronicsPageType.Minus12V:
                    return -12;
                default:
                    return 12;
            }
        }

        private static Task<double> Value(double value, double deviation)
        {
            return Task.FromResult(DeviationGenerator.Generate(value, deviation));
        }

        /// <summary>
        /// A new instance starts with fan power 40 in Normal mode, no limits, protection off, and
        /// the default value of the page enum.
        /// </summary>
        private class MockState
        {
            public FlextronicsPageType Page;

            public byte FanPower = 40;

            public FlextronicsNativeFanModeType FanMode = FlextronicsNativeFanModeType.Normal;

            public readonly Dictionary<byte, int> OverCurrentLimits = new Dictionary<byte, int>();

            public readonly Dictionary<byte, bool> OverCurrentEnabled = new Dictionary<byte, bool>();
        }
    }
}
