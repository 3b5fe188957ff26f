/*
 * Maps a temperature to a color across three ascending set points, holding the end colors outside
 * the range and blending linearly between neighbors.
 */
using CyvaVan.Common.Shared.Settings;
using System;

namespace CyvaVan.Common.Shared.Utils
{
    public static class LedColorInterpolator
    {
        public static RgbColor Interpolate(double[] temperatures, RgbColor[] colors, double temp)
        {
            byte R, G, B;
            var t1 = temperatures[0];
            var t2 = temperatures[1];
            var t3 = temperatures[2];
            var c1 = colors[0];
            var c2 = colors[1];
            var c3 = colors[2];

            if (temp <= t1)
            {
                R = c1.Red;
                G = c1.Green;
                B = c1.Blue;
            }
            else if (temp >= t3)
            {
                R = c3.Red;
                G = c3.Green;
                B = c3.Blue;
            }
            else if (temp <= t2)
            {
                // Example: temperatures 30, 40, 50 with blue (0,0,255) and green (0,255,0); 35
                // gives m = 0.5, so green and blue both become 127.5, which Convert.ToByte rounds
                // to 128.
                var m = (temp - t1) / (t2 - t1);
                R = LinearInterpolation(m, c1.Red, c2.Red);
                G = LinearInterpolation(m, c1.Green, c2.Green);
                B = LinearInterpolation(m, c1.Blue, c2.Blue);
            }
            else
            {
                var m = (temp - t2) / (t3 - t2);
                R = LinearInterpolation(m, c2.Red, c3.Red);
                G = LinearInterpolation(m, c2.Green, c3.Green);
                B = LinearInterpolation(m, c2.Blue, c3.Blue);
            }
            return new RgbColor(R, G, B);            
        }

        private static byte LinearInterpolation(double m, byte y_prev, byte y_next)
        {
            // Convert.ToByte rounds halves to even; m stays within 0 to 1 here, so the result
            // stays between the two bytes.
            return Convert.ToByte((y_next - y_prev) * m + y_prev);
        }        
    }
}
