/*
 * Simulates an Ixsavo power supply whose output current swings over time, with the fan speed
 * derived from that current. Reads are answered for the name, current and fan registers only.
 * Every write is refused.
 */
using System;
using CyvaVan.Common.DevicesDefinitions.Ixsavo;

namespace CyvaVan.Module.HidDevices.Mocks
{
    /// <summary>
    /// A simulated Ixsavo power supply whose fan speeds up with the output current.
    /// </summary>
    public class FakeIxsavoPsuRegisters : FakeHidRegisters
    {
        protected override byte[] ReadValue(Enum register, int index)
        {
            switch ((IxsavoPsuSensorType)register)
            {
                case IxsavoPsuSensorType.DeviceName:
                    return Text("Ixsavo PSU");
                case IxsavoPsuSensorType.Current:
                    return Number(Current());
                case IxsavoPsuSensorType.FanRpm:
                    // Fan speed rises 40 rpm per ampere: 10 A gives 1000 rpm, and the 5 to 15 A
                    // range gives 800 to 1200 rpm.
                    return Number(600 + 40 * Current());
                default:
                    throw new ArgumentOutOfRangeException(nameof(register));
            }
        }

        protected override void CheckWrite(Enum register, int index, byte[] data)
        {
            // Throws for every write, whatever the register, index or data.
            throw new NotSupportedException("Ixsavo power supplies take no settings");
        }

        private double Current()
        {
            // The current swings between 5 and 15 A over a 60 second period.
            return 10 + 5 * Wave(60);
        }
    }
}
