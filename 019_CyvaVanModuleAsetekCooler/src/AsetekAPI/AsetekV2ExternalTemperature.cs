/*
 * Parses and builds a 4-byte message: the command byte, an enable byte, and a temperature split
 * into a whole part and a decimal part of one byte each.
 */
namespace CyvaVan.Module.AsetekCooler.AsetekAPI
{
    using System;

    class AsetekV2ExternalTemperature
    {
        private static readonly byte command = 0x22;

        internal byte Command
        {
            get
            {
                return command;
            }
        }

        internal Byte IsEnabled { get; set; }
        internal Byte TemperatureRealPart { get; set; }
        internal Byte TemperatureDecimalPart { get; set; }

        internal AsetekV2ExternalTemperature()
        {
        }

        internal AsetekV2ExternalTemperature(Byte[] data)
        {
            // A mismatched first byte throws InvalidOperationException.
            if (data[0] != AsetekV2ExternalTemperature.command)
            {
                throw new InvalidOperationException();
            }

            this.IsEnabled = data[1];
            // The whole and decimal parts stay separate raw bytes; this class does not combine
            // them into one number.
            this.TemperatureRealPart = data[2];
            this.TemperatureDecimalPart = data[3];
        }

        internal Byte[] ToByteArray()
        {
            Byte[] data = new Byte[]
            {
                this.Command,
                this.IsEnabled,
                this.TemperatureRealPart,
                this.TemperatureDecimalPart,
            };

            return data;
        }
    }
}
