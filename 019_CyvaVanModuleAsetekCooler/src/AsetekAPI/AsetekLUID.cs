/*
 * Parses and builds a 4-byte message: the command byte, the RW byte, then a 16-bit LUID stored
 * high byte first.
 */
namespace CyvaVan.Module.AsetekCooler.AsetekAPI
{
    using System;

    class AsetekLUID
    {
        private static readonly byte command = 0x14;

        internal byte Command
        {
            get
            {
                return command;
            }
        }

        internal Byte RW { get; set; }
        internal UInt16 LUID { get; set; }

        internal AsetekLUID()
        {
        }

        internal AsetekLUID(Byte[] data)
        {
            // A first byte other than this message's command throws InvalidOperationException.
            if (data[0] != AsetekLUID.command)
            {
                throw new InvalidOperationException();
            }

            this.RW = data[1];
            // Big-endian: bytes 0x12, 0x34 give LUID 0x1234, and ToByteArray splits it back in the
            // same order.
            this.LUID = (UInt16)((data[2] << 8) | data[3]);
        }

        internal Byte[] ToByteArray()
        {
            Byte[] data = new Byte[]
            {
                this.Command,
                this.RW,
                (Byte)(LUID >> 8),
                (Byte)LUID,
            };

            return data;
        }
    }
}
