using System;
using CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit;

namespace CyvaVan.Module.HidDevices.Mocks
{
    /// <summary>
    /// A simulated HX power supply: its load goes up and down, the outputs and the temperature
    /// follow it, and the fan stays off below 40 degrees unless set to a fixed power.
    /// </summary>
    public class FakePowerSupplyUnitRegisters : FakeHidRegisters
    {
        private const double RatedPower = 850;

        private readonly string model;

        public FakePowerSupplyUnitRegisters(string model)
        {
            this.model = model;
        }

        protected override byte[] ReadValue(Enum register, int page)
        {
            switch ((PowerSupplyUnitSensorType)register)
            {
                case PowerSupplyUnitSensorType.ManufacturersModel:
                    return Text(model);
                case PowerSupplyUnitSensorType.InputVoltage:
                    return Number(230 + Wave(30));
                case PowerSupplyUnitSensorType.Temperature:
                    return Number(Temperature());
                case PowerSupplyUnitSensorType.FanSpeed:
                    return Number(FanRpm());
                case PowerSupplyUnitSensorType.OutputVoltage:
                    return Number(new[] { 12.1, 5.02, 3.32 }[page] - Load() * 0.05);
                case PowerSupplyUnitSensorType.OutputCurrent:
                    return Number(new[] { RatedPower * 0.9 * Load() / 12.1, 2 + Load() * 4, 1.5 + Load() * 3 }[page]);
                default:
                    throw new ArgumentOutOfRangeException(nameof(register));
            }
        }

        protected override void CheckWrite(Enum register, int page, byte[] data)
        {
            var controller = register as PowerSupplyUnitControllerType?;
            if (controller == null || data.Length == 0 || (controller == PowerSupplyUnitControllerType.FanPower && data[0] > 100))
            {
                throw new ArgumentOutOfRangeException(nameof(register));
            }
        }

        private double Load()
        {
            return 0.35 + 0.25 * Wave(90);
        }

        private double Temperature()
        {
            return 30 + 25 * Load();
        }

        /// <summary>
        /// Fan mode payload: the native mode as a 4-byte integer (normal or manual); fan power: one
        /// byte percentage, used in manual mode.
        /// </summary>
        private double FanRpm()
        {
            var mode = Setting(PowerSupplyUnitControllerType.FanMode, 0);
            var power = Setting(PowerSupplyUnitControllerType.FanPower, 0);
            if (mode != null && mode[0] == (byte)PowerSupplyUnitNativeFanModeType.Manual && power != null)
            {
                return 18 * power[0];
            }

            return Math.Max(0, Temperature() - 40) * 60;
        }
    }
}
