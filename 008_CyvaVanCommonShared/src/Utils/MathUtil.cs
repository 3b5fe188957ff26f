/*
 * Numeric helpers: min and max that take the new value alone when there is no previous one, and
 * rounding to int or byte.
 */
using System;

namespace CyvaVan.Common.Shared.Utils
{
    public static class MathUtil
    {
        /// <summary>
        /// When hasPreviousValue is false, oldValue is ignored, so (0, 5, false) gives 5 and not 0.
        /// </summary>
        public static double ConditionalMin(double oldValue, double newValue, bool hasPreviousValue)
        {
            if (hasPreviousValue)
            {
                return Math.Min(oldValue, newValue);
            }
            else
            {
                return newValue;
            }
        }

        public static double ConditionalMax(double oldValue, double newValue, bool hasPreviousValue)
        {
            if (hasPreviousValue)
            {
                return Math.Max(oldValue, newValue);
            }
            else
            {
                return newValue;
            }
        }
        /// <summary>
        /// Math.Round rounds midpoints to the even neighbour, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public static int Round(double value)
        {
            return (int)Math.Round(value);
        }

        /// <summary>
        /// In an unchecked context the byte cast keeps only the low 8 bits of the int, so 256.0
        /// gives 0 and -1.0 gives 255.
        /// </summary>
        public static byte RoundToByte(this double value)
        {
            return (byte)Round(value);
        }
    }
}
