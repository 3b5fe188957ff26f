namespace CyvaVan.Module.PlatinumDevices.Common.Utils
{
    /// <summary>
    /// CRC-8-CCITT (polynomial x^8 + x^2 + x + 1, 0x07, initial value 0) over a range of a frame.
    /// Every XMC frame carries it in its last byte, taken over bytes 1 to 62.
    /// </summary>
    internal static class Crc8Ccitt
    {
        private const byte Polynomial = 0x07;

        private static readonly byte[] table = CreateTable();

        public static byte Checksum(byte[] data, int offset, int length)
        {
            byte crc = 0;
            for (int i = offset; i < offset + length; i++)
            {
                crc = table[crc ^ data[i]];
            }

            return crc;
        }

        private static byte[] CreateTable()
        {
            var result = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                byte value = (byte)i;
                for (int bit = 0; bit < 8; bit++)
                {
                    value = (value & 0x80) != 0 ? (byte)((value << 1) ^ Polynomial) : (byte)(value << 1);
                }

                result[i] = value;
            }

            return result;
        }
    }
}
