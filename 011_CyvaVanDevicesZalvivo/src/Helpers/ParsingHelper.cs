using System;
using System.Linq;
using System.Text;
using CyvaVan.Devices.Zalvivo.Core;

namespace CyvaVan.Devices.Zalvivo.Helpers
{
    /// <summary>
    /// Turns register bytes into values. Numbers use the PMBus LINEAR11 form: a little-endian word
    /// whose top five bits are a signed exponent and whose low eleven bits are a signed mantissa.
    /// </summary>
    internal static class ParsingHelper
    {
        private const double FloatTolerance = 0.01;

        public static double ParseLinearFloat(byte[] data)
        {
            int word = data[0] | (data[1] << 8);
            int exponent = word >> 11;
            int mantissa = word & 0x7FF;
            if (exponent > 15)
            {
                exponent -= 32;
            }

            if (mantissa > 1023)
            {
                mantissa -= 2048;
            }

            return mantissa * Math.Pow(2, exponent);
        }

        /// <summary>
        /// Picks the smallest exponent whose mantissa still fits, so the value keeps the most
        /// precision.
        /// </summary>
        public static byte[] LinearFloatToBytes(double value)
        {
            int exponent = -16;
            while (exponent < 15 && Math.Abs(Math.Round(value / Math.Pow(2, exponent))) > 1023)
            {
                exponent++;
            }

            int mantissa = (int)Math.Round(value / Math.Pow(2, exponent));
            int word = ((exponent & 0x1F) << 11) | (mantissa & 0x7FF);
            return new[] { (byte)(word & 0xFF), (byte)(word >> 8) };
        }

        public static bool FloatEqual(byte[] first, byte[] second)
        {
            return Math.Abs(ParseLinearFloat(first) - ParseLinearFloat(second)) < FloatTolerance;
        }

        public static string ParseString(byte[] data)
        {
            return Encoding.ASCII.GetString(data).TrimEnd('\0', ' ');
        }

        public static ZalvivoACKStatus ParseACKData(byte[] data)
        {
            return (ZalvivoACKStatus)data[0];
        }

        /// <summary>
        /// The version reply holds the major and minor numbers of the dongle firmware.
        /// </summary>
        public static bool TryParseVersionData(byte[] data, out string version)
        {
            version = null;
            if (data == null || data.Length < 2)
            {
                return false;
            }

            version = string.Join(".", data.Take(2).Select(b => b.ToString()));
            return true;
        }
    }
}
