using System.Collections.Generic;
using System.Linq;

namespace CyvaVan.Module.AsetekCooler.AsetekPro
{
    /// <summary>
    /// Implements CRC algorithm for extensions on IEnumerable<byte>.
    /// </summary>
    public static class CRC
    {
        /// <summary>
        /// The CRC polynomial
        /// </summary>
        private const ushort POLY = 0x8408;

        /// <summary>
        /// Calculates the CRC of this byte buffer.
        /// </summary>
        /// <param name="data">The bytes data.</param>
        /// <param name="skip">The skip the first n bytes.</param>
        /// <returns></returns>
        public static ushort CRC16(this IEnumerable<byte> data, int skip = 1)
        {
            ushort crc = 0;
            // By default the first byte, the command, is left out of the checksum. An empty or
            // single-byte sequence yields 0.
            foreach (byte b in data.Skip(skip))
            {
                crc = UpdateCRC(crc, b);
            }
            return crc;
        }

        /// <summary>
        /// Updates the CRC using a new byte with the specified polynomial.
        /// </summary>
        /// <param name="crc">The current CRC value.</param>
        /// <param name="newbyte">The new byte.</param>
        /// <returns>The new CRC value.</returns>
        private static ushort UpdateCRC(ushort crc, byte newbyte)
        {
            // The byte goes into the low 8 bits and is then processed least significant bit first,
            // one bit per loop pass.
            crc = (ushort)(crc ^ newbyte);
            for (byte i = 0; i < 8; ++i)
            {
                if (((uint)crc & 1) == 1)
                {
                    crc = (ushort)(crc >> 1);
                    crc = (ushort)(crc ^ POLY);
                }
                else
                {
                    crc = (ushort)(crc >> 1);
                }
            }

            return crc;
        }
    }
}
