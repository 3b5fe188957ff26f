/*
 * Converts the LED mode to AsetekProLedMode by a plain numeric cast, so the two enums' values must
 * line up.
 */
using CyvaVan.Common.Shared.Settings.Led;

namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{
    internal static class AsetekProLedModeExt
    {
        internal static AsetekProLedMode ToAsetekProLedMode(this AsetekProDeviceLedMode mode)
        {
            return (AsetekProLedMode)mode;
        }
    }
}
