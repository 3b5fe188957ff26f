/*
 * Generates a sequence of fully saturated, full-brightness colours. Each call moves a hue forward
 * from the previous one, and that hue is kept in one static field shared by all callers. The hue
 * is mapped to RGB through six 42-step sectors in integer arithmetic. RandZ applies three xorshift
 * steps to a seed held in a local constant.
 */
namespace CyvaVan.Common.Shared.Settings.Led
{
    public class RgbColorRandomizer
    {
        private static uint previous;

        /// <summary>
        /// Generates next random color
        /// </summary>        
        public static RgbColor Next()
        {
            var result = new RgbColor();
            // The modulo by 300 keeps hue in 0..299, so n = hue / 42 ranges from 0 to 7, and 5 to
            // 7 fall to the default case.
            var hue = (previous + RandZ() + 30) % 300 % 360;
            const byte saturation = 255;
            const byte lightness = 255;
            previous = hue;
            // For example, hue 100 gives n 2 and f (100 - 84) * 6 = 96. That makes q 159 and t 96,
            // so case 2 sets the colour to 0, 255, 96.
            var n = (byte)((hue / 42) & 255);
            var f = (byte)((((((long)hue) - (n * 42))) * 6) & 255);
            var q = (byte)(((lightness * (255 - ((saturation * f) >> 8))) >> 8) & 255);
            var t = (byte)(((lightness * (255 - ((saturation * (255 - f)) >> 8))) >> 8) & 255);
            switch (n)
            {
                case 0:
                    result.Set(lightness, t, 0);
                    break;
                case 1:
                    result.Set(q, lightness, 0);
                    break;
                case 2:
                    result.Set(0, lightness, t);
                    break;
                case 3:
                    result.Set(0, q, lightness);
                    break;
                case 4:
                    result.Set(t, 0, lightness);
                    break;
                default:
                    result.Set(lightness, 0, q);
                    break;
            }
            return result;
        }

        private static uint RandZ()
        {
            var z = 2774181210u;
            z ^= (z >> 13);
            z ^= (z >> 17);
            z ^= (z << 5);
            return z;
        }
    }
}
