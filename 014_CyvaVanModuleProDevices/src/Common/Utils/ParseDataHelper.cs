/*
 * Decodes one LED strip record: a mode byte, a brightness byte, a group count byte, then that many
 * LedStripGroup structs of their marshaled size each; the returned offset points just past the
 * record.
 */
namespace CyvaVan.Module.ProDevices.Common.Utils
{
    using CyvaVan.Common.Shared.DataSerialization;
    using CyvaVan.Common.Shared.Settings.Led;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;

    internal static class ParseDataHelper
    {
        internal static int ParseLedStrip(byte[] bytes, int offset, out List<LedStripGroup> parts, out LedStripMode mode, out byte brightness)
        {
            var size = Marshal.SizeOf(typeof(LedStripGroup));
            parts = new List<LedStripGroup>();

            mode = (LedStripMode)bytes[offset];
            brightness = bytes[offset + 1];
            var groupCount = bytes[offset + 2];
            offset += 3;

            for (var i = 0; i < groupCount; i++)
            {
                parts.Add(GetLedStripGroup(bytes, ref offset, size));
            }

            if (mode == LedStripMode.User)
            {
                // User mode drops Empty groups only after all of them are read, so the offset
                // still counts them: starting at 10 with four groups of size S, the result is 13 +
                // 4S however many are removed.
                parts = parts.Where(p => p.Type != LedStripGroupType.Empty).ToList();
            }

            return offset;
        }

        private static LedStripGroup GetLedStripGroup(byte[] bytes, ref int offset, int size)
        {
            var ledData = new byte[size];
            Array.Copy(bytes, offset, ledData, 0, size);
            offset += size;
            var result = ByteDataDeserializer.ConvertStructFromBytes<LedStripGroup>(ledData);
            return result;
        }
    }
}
