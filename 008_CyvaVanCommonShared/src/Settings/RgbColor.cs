/*
 * Value type holding three color bytes, built from a packed 0xRRGGBB int, three bytes or an array,
 * and converted to and from "#rrggbb" text. Equality compares the packed 24-bit value, so two
 * colors are equal only when all channels match; black doubles as Empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
namespace CyvaVan.Common.Shared.Settings
{
    /// <summary>
    /// Mimic system.Core type that is not supported by WPF designer
    /// </summary>
    [Serializable]
    public struct RgbColor
    {
        private static Dictionary<string, RgbColor> colors = new Dictionary<string, RgbColor>();

        private static readonly string colorFormat = "#{0:x2}{1:x2}{2:x2}";

        public static readonly RgbColor Empty = new RgbColor(0, 0, 0);

        /// <summary>
        /// Takes bits 16-23, 8-15 and 0-7; higher bits are ignored. Example: 0x00FFFF gives
        /// (0,255,255).
        /// </summary>
        public RgbColor(int colorCode):this()
        {
            Red = GetR(colorCode);
            Green = GetG(colorCode);
            Blue = GetB(colorCode);
        }

        public RgbColor(byte r, byte g, byte b):this()
        {
            Set(r, g, b);
        }

        /// <summary>
        /// Reads only the first three elements; a shorter array throws.
        /// </summary>
        public RgbColor(byte[] array):this()
        {
            Set(array[0], array[1], array[2]);
        }

        public static RgbColor RedColor
        {
            get { return new RgbColor(255, 0, 0); }
        }

        public static RgbColor GreenColor
        {
            get { return new RgbColor(0, 255, 0); }
        }

        public static RgbColor BlueColor
        {
            get { return new RgbColor(0, 0, 255); }
        }

        public static RgbColor WhiteColor
        {
            get { return new RgbColor(255, 255, 255); }
        }

        public byte Red { get; set; }

        public byte Green { get; set; }

        public byte Blue { get; set; }

        public bool IsEmpty 
        {
            get
            {
                return Red == 0 && Green == 0 && Blue == 0;
            }
        }

        public static string ConvertToStringFormat(RgbColor color)
        {
            return ConvertToStringFormat(color.Red, color.Green, color.Blue);
        }

        public static string ConvertToStringFormat(byte r, byte g, byte b)
        {
            // Lower-case two-digit hex per channel: (255,0,16) gives "#ff0010".
            return string.Format(colorFormat, r, g, b);
        }

        public static RgbColor ConvertFromStringFormat(string color)
        {
            try
            {
                // Skips the first character and parses three hex pairs; characters after the
                // seventh are ignored.
                return new RgbColor(Byte.Parse(color.Substring(1, 2), NumberStyles.AllowHexSpecifier),
                                    Byte.Parse(color.Substring(3, 2), NumberStyles.AllowHexSpecifier),
                                    Byte.Parse(color.Substring(5, 2), NumberStyles.AllowHexSpecifier));
            }
            catch
            {
                // Any parse failure, including null or too short input, returns black, the same as
                // "#000000".
                return RgbColor.Empty;
            }
        }
               
        public void Set(byte r, byte g, byte b)
        {
            Red = r;
            Green = g;
            Blue = b;
        }

        public byte[] ToByteArray()
        {
            return new byte[] { Red, Green, Blue };
        }

        public override bool Equals(object obj)
        {
            if (!(obj is RgbColor)) return false;
            // Comparing packed values is exact because the three bytes occupy separate bit ranges.
            return GetHashCode() == obj.GetHashCode();
        }

        public override int GetHashCode()
        {
            // Example: (1,2,3) gives 0x010203 = 66051; the range is 0 to 16777215.
            return (Red << 16) + (Green << 8) + Blue;
        }

        private static byte GetR(int n)
        {
            return (byte)((n >> 16) & 0xff);
        }

        private static byte GetG(int n)
        {
            return (byte)((n >> 8) & 0xff);
        }

        private static byte GetB(int n)
        {
            return (byte)(n & 0xff);
        }
    }
}
