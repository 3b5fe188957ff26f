using System.Linq;

namespace CyvaVan.Devices.Zalvivo.Helpers
{
    /// <summary>
    /// Frame encoding of the USB dongle link; frames in both directions use it. A frame is a start
    /// byte followed by two bytes per data byte: the high nibble tagged 0x50, then the low nibble
    /// tagged 0xA0. The dongle answers a frame it cannot take with the single error byte.
    /// </summary>
    internal static class EncodingHelper
    {
        public const byte FrameStart = 0x3C;

        public const byte FrameError = 0xFE;

        private const byte HighNibbleTag = 0x50;

        private const byte LowNibbleTag = 0xA0;

        public static byte[] EncodeData(byte[] data)
        {
            var encoded = new byte[1 + data.Length * 2];
            encoded[0] = FrameStart;
            for (int i = 0; i < data.Length; i++)
            {
                encoded[1 + i * 2] = (byte)(HighNibbleTag | (data[i] >> 4));
                encoded[2 + i * 2] = (byte)(LowNibbleTag | (data[i] & 0x0F));
            }

            return encoded;
        }

        public static byte[] DecodeData(byte[] data)
        {
            var decoded = new byte[(data.Length - 1) / 2];
            for (int i = 0; i < decoded.Length; i++)
            {
                decoded[i] = (byte)(((data[1 + i * 2] & 0x0F) << 4) | (data[2 + i * 2] & 0x0F));
            }

            return decoded;
        }

        /// <summary>
        /// An empty reply, the error byte, a missing start byte, an odd nibble count or a byte
        /// without its tag all count as a broken frame.
        /// </summary>
        public static bool HasError(byte[] data)
        {
            if (data == null || data.Length < 3 || data[0] != FrameStart || data.Length % 2 == 0)
            {
                return true;
            }

            return data.Skip(1).Where((b, i) => (b & 0xF0) != (i % 2 == 0 ? HighNibbleTag : LowNibbleTag)).Any();
        }
    }
}
