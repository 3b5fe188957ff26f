/*
 * Computes a CRC-32 over a whole byte array. It uses a 256-entry table built once on first use of
 * the class, folding in one byte per step.
 */
namespace CyvaVan.Module.Dram
{
    /// <summary>
    /// CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320) of firmware and configuration images.
    /// </summary>
    internal static class Crc32
    {
        private static readonly uint[] table = CreateTable();

        public static uint Compute(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in data)
            {
                crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }

            // Starting from all ones and inverting at the end gives the standard check value
            // 0xCBF43926 for the ASCII bytes of "123456789".
            return ~crc;
        }

        private static uint[] CreateTable()
        {
            var result = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }

                result[i] = c;
            }

            return result;
        }
    }
}
