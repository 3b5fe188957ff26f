/*
 * Parses and builds a 2-byte message made of the command byte followed by one PumpSpeed byte, and
 * checks the command byte when parsing.
 */
namespace CyvaVan.Module.AsetekCooler.AsetekAPI
{
    using System;

    class AsetekPumpSpeed
    {
        private static readonly byte command = 0x13;

        internal byte Command
        {
            get
            {
                return command;
            }
        }

        internal Byte PumpSpeed { get; set; }

        internal AsetekPumpSpeed()
        {
        }

        internal AsetekPumpSpeed(Byte[] data)
        {
            if (data[0] != AsetekPumpSpeed.command)
            {
                throw new InvalidOperationException();
            }

            // Bytes after index 1 are ignored; an array of only one byte throws on this index.
            this.PumpSpeed = data[1];
        }

        internal Byte[] ToByteArray()
        {
            Byte[] data = new Byte[]
            {
                this.Command,
                this.PumpSpeed,
            };

            return data;
        }
    }
}
