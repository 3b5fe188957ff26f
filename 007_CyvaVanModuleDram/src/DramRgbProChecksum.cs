namespace CyvaVan.Module.Dram
{
    /// <summary>DRAM RGB Checksum utility class.</summary>
    internal class DramRgbProChecksum
    {
        /// <summary>
        /// Held as an int, but Add masks each shift with 0xFF, so only the low byte is meaningful
        /// once data has been added.
        /// </summary>
        private int sum;

        /// <summary>Initializes a new instance of the <see cref="DramRgbProChecksum"/> class.</summary>
        /// <param name="checksum">The byte checksum.</param>
        public DramRgbProChecksum(byte checksum = 0)
        {
            this.sum = checksum;
        }

        /// <summary>Adds the specified bytes.</summary>
        /// <param name="data">The bytes.</param>
        public void Add(byte[] data)
        {
            foreach (var @byte in data)
            {
                this.Add((int)@byte);
            }
        }

        /// <summary>Adds the specified data.</summary>
        /// <param name="data">The data.</param>
        public void Add(int data)
        {
            // CRC-8 with polynomial 0x07, processed most significant bit first; the value passed
            // to the constructor is the starting value.
            this.sum ^= data;
            for (int i = 0; i < 8; i++)
            {
                // Each of the eight shifts drops bit 7 and XORs 0x07 in when the bit shifted out
                // was set.
                this.sum = (((this.sum << 1) & 0xFF) ^ ((this.sum & 0x80) > 0 ? 0x07 : 0x00));
            }
        }

        /// <summary>Checks the specified DRAM checksum.</summary>
        /// <param name="checksum">The DRAM checksum.</param>
        /// <returns>Returns true if the checksum is correct.</returns>
        public bool Check(byte checksum)
        {
            // Compares the full int; a seed passed in with no data added is still a byte, so this
            // matches Get.
            return this.sum == checksum;
        }

        /// <summary>Return this checksum.</summary>
        /// <returns>Pec byte checksum.</returns>
        public byte Get()
        {
            return (byte)this.sum;
        }
    }
}
