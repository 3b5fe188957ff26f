using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using System;

namespace CyvaVan.Module.PlatinumDevices.Common.Led.Direct
{
    /// <summary>
    /// Direct led settings factory
    /// </summary>
    internal static class DirectLedSettingsFactory
    {
        /// <summary>
        /// Maximum availble LED device count
        /// </summary>
        public static byte MaxLedCount = (byte)Math.Min(byte.MaxValue, (byte)80);

        /// <summary>
        /// Gets the indexes.
        /// </summary>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        public static OutgoingLedPaletteIndexSettings GetIndexes(int count)
        {
            // Count is capped at MaxLedCount (80). It is also masked to its low byte first, so 300
            // becomes 44 indexes, not 80.
            var settings = new OutgoingLedPaletteIndexSettings();

            for (byte i = 0; i < GetAvailableCount(count); i++)
                settings.Indexes.Add(i);

            return settings;
        }

        /// <summary>
        /// Gets the palette.
        /// </summary>
        /// <param name="colors">The colors.</param>
        /// <returns></returns>
        internal static OutgoingLedPaletteColorSettings GetPalette(RgbColor[] colors)
        {
            var settings = new OutgoingLedPaletteColorSettings();

            // Uses the same cap as GetIndexes, so at most 80 colors are copied; any colors beyond
            // the cap are dropped.
            for (int i = 0; i < GetAvailableCount(colors.Length); i++)
                settings.Colors.Add(colors[i]);

            return settings;
        }

        /// <summary>
        /// Gets the available count (limiting up to maximum possible count).
        /// </summary>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        private static byte GetAvailableCount(int count) => Math.Min(MaxLedCount, (byte)(count & byte.MaxValue));
    }
}
