/*
 * Treats Left and Right as horizontal strip directions; every other LedStripGroupDirection value
 * returns false.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;

namespace CyvaVan.Common.Shared.Extensions
{
    public static class LedExt
    {
        public static bool IsHorizontal(this LedStripGroupDirection direction)
        {
            return direction == LedStripGroupDirection.Left || direction == LedStripGroupDirection.Right;
        }
    }
}
