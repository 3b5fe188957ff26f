using System.Linq;
using CyvaVan.Common.Shared.Settings;

namespace CyvaVan.Module.PlatinumDevices.Common.Led.Direct
{
    /// <summary>
    /// Remembers the last direct frame sent, so that an unchanged frame is not written again and a
    /// change in the LED count resets the indexes first.
    /// </summary>
    internal class DirectLedCache
    {
        private RgbColor[] colors;

        public void Clear()
        {
            colors = null;
        }

        public DirectLedCacheState IsDifferent(RgbColor[] newColors)
        {
            DirectLedCacheState state;
            if (colors == null || colors.Length != newColors.Length)
            {
                state = DirectLedCacheState.DifferentCount;
            }
            else if (colors.SequenceEqual(newColors))
            {
                state = DirectLedCacheState.Equals;
            }
            else
            {
                state = DirectLedCacheState.DifferentColors;
            }

            colors = newColors.ToArray();
            return state;
        }
    }
}
