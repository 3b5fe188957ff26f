/*
 * Maps a temperature to an LED color by linear interpolation across three temperature thresholds,
 * each paired with one of the group's three colors. At or below the first threshold, and at or
 * above the third, the end color is returned unchanged.
 */
using System;
using CyvaVan.Common.Shared.Settings.Led;

namespace CyvaVan.Module.ProDevices.Common
{
    public static class ProDeviceLedColorInterpolator
    {
        public static CyvaVan.Common.Shared.Settings.RgbColor Interpolate(LedStripGroup ledGroup, double temp)
        {
            byte r, g, b;

            if (temp <= ledGroup.TempFirst)
            {
                r = ledGroup.ColorFirst.Red;
                g = ledGroup.ColorFirst.Green;
                b = ledGroup.ColorFirst.Blue;
            }
            else if (temp >= ledGroup.TempThird)
            {
                r = ledGroup.ColorThird.Red;
                g = ledGroup.ColorThird.Green;
                b = ledGroup.ColorThird.Blue;
            }
            else if (temp <= ledGroup.TempSecond)
            {
                // The fraction runs from 0 at TempFirst to 1 at TempSecond. For example,
                // thresholds 30 and 50 with temp 40 give 0.5, so red going from 0 to 200 yields
                // 100.
                double m = (temp - ledGroup.TempFirst)/
                           (ledGroup.TempSecond - ledGroup.TempFirst);
                r = LinearInterpolation(m, ledGroup.ColorFirst.Red, ledGroup.ColorSecond.Red);
                g = LinearInterpolation(m, ledGroup.ColorFirst.Green, ledGroup.ColorSecond.Green);
                b = LinearInterpolation(m, ledGroup.ColorFirst.Blue, ledGroup.ColorSecond.Blue);
            }
            else
            {
                // Same fraction, taken over the segment between TempSecond and TempThird.
                double m = (temp - ledGroup.TempSecond)/
                           (ledGroup.TempThird - ledGroup.TempSecond);
                r = LinearInterpolation(m, ledGroup.ColorSecond.Red, ledGroup.ColorThird.Red);
                g = LinearInterpolation(m, ledGroup.ColorSecond.Green, ledGroup.ColorThird.Green);
                b = LinearInterpolation(m, ledGroup.ColorSecond.Blue, ledGroup.ColorThird.Blue);
            }

            return new CyvaVan.Common.Shared.Settings.RgbColor(r, g, b);
        }

        private static byte LinearInterpolation(double m, byte y_prev, byte y_next)
        {
            // Convert.ToByte rounds to the nearest integer, with ties going to the even value, and
            // throws OverflowException outside 0 to 255. With m between 0 and 1 the result stays
            // between the two endpoint values.
            return Convert.ToByte((y_next - y_prev)*m + y_prev);
        }
    }
}
