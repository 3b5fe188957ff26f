/*
 * Decodes a 29-byte readings block which, unlike the command classes, has no leading command byte
 * to check. The parsing constructor reads named fields from fixed offsets, and ToByteArray writes
 * them back to the same offsets while filling every unread position with StubValue, so those bytes
 * are not preserved across a round trip. AsetekV2RuntimeReadings reuses this layout and fills two
 * of the zeroed positions.
 */
namespace CyvaVan.Module.AsetekCooler.AsetekAPI
{
    using System;

    class AsetekV1RuntimeReadings
    {
        private const byte StubValue = 0;

        internal AsetekV1RuntimeReadings()
        {
            // Gives Fwid four bytes so that ToByteArray can index Fwid[0] to Fwid[3] on a default
            // instance.
            this.Fwid = new byte[4];
        }

        internal AsetekV1RuntimeReadings(Byte[] data)
        {
            // Two-byte values are big-endian: bytes 0x05, 0xDC give Fan1Rpm 1500.
            this.Fan1Rpm = (UInt16)(data[0] << 8 | data[1]);
            this.PumpRpm = (UInt16)(data[8] << 8 | data[9]);
            this.Temp1 = data[10];
            // The byte is cast to TxCommand without a range check, so values the enum does not
            // define are kept as they are.
            this.Type = (TxCommand)data[11];
            this.DecTemp1 = data[14];
            this.T1Setp = data[18];
            this.Profile = data[22];
            this.Fwid = new Byte[] { data[23], data[24], data[25], data[26] };
            this.Luid = (UInt16)((data[27] << 8) | data[28]);
        }

        public UInt16 Fan1Rpm { get; set; }
        public UInt16 PumpRpm { get; set; }
        public Byte Temp1 { get; set; }
        public TxCommand Type { get; set; }
        public Byte DecTemp1 { get; set; }
        public Byte T1Setp { get; set; }
        public Byte Profile { get; set; }
        public Byte[] Fwid { get; set; }
        public UInt16 Luid { get; set; }

        virtual internal byte[] ToByteArray()
        {
            var data = new byte[]
            {
                (byte)(this.Fan1Rpm >> 8),
                (byte)this.Fan1Rpm,
                StubValue,
                StubValue,
                StubValue,
                StubValue,
                StubValue,
                StubValue,
                (byte)(this.PumpRpm >> 8),
                (byte)this.PumpRpm,
                this.Temp1,
                (byte)this.Type,
                StubValue,
                StubValue,
                this.DecTemp1,
                StubValue,
                StubValue,
                StubValue,
                this.T1Setp,
                StubValue,
                StubValue,
                StubValue,
                this.Profile,
                this.Fwid[0],
                this.Fwid[1],
                this.Fwid[2],
                this.Fwid[3],
                (byte)(this.Luid >> 8),
                (byte)this.Luid,
            };

            return data;
        }
    }
}
