/*
 * Converts plateau and slope byte settings into an integer timing by fixed linear formulas, with
 * results truncated toward zero. The bytes widen to int before the arithmetic, so sums up to 510
 * cannot overflow a byte.
 */
using CyvaVan.Common.Shared.Settings.Led;
using System.Runtime.Remoting.Contexts;

namespace CyvaVan.Module.Dram.Sync
{
    public static class DramTimingsHelper
    {
        public static int GetSingleColorLedTiming(DramLedMode mode, byte plateau, byte slope)
        {
            // Example: slope 10 and plateau 5 give 4096 + 430 + 83 = 4609.
            return (int)(slope * 409.6 + plateau * 86 + 83);
        }

        public static int GetRgbLedTiming(DramLedRgbMode mode, byte plateau, byte slope, int numberOfColors)
        {
            int timing = 0;
            switch (mode)
            {
                case DramLedRgbMode.DirectSmooth:
                case DramLedRgbMode.DirectInstant:
                    // Example: plateau 2, slope 3 and 4 colors give 5 * 133.376 * 4 = 2667.52,
                    // which truncates to 2667.
                    timing = (int)((plateau + slope) * 133.376 * numberOfColors);
                    break;
                case DramLedRgbMode.ColorShift:
                    timing = (int)((plateau + slope) * 400.128 * numberOfColors);
                    break;
                default:
                    // Other modes ignore numberOfColors and use the ColorShift factor once.
                    timing = (int)((plateau + slope) * 400.128);
                    break;
            }

            return timing;
        }
    }
}
