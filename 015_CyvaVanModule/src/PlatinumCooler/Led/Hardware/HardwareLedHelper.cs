using System.Linq;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared.Settings;

namespace CyvaVan.Module.PlatinumCooler.Led.Hardware
{
    /// <summary>
    /// LED layout of the Platinum coolers: 16 pump LEDs, then the LEDs of two fans of the attached
    /// type (ML 4, HD 12, LL 16 each, none without LED fans), so 16, 24, 40 or 48 LEDs.
    /// </summary>
    internal static class HardwareLedHelper
    {
        public static byte MaxLedCount = 80;

        private const byte PumpLedCount = 16;

        private const byte FansCount = 2;

        public static byte GetMaxLedCount(PlatinumCoolerFanType fanType)
        {
            return (byte)(PumpLedCount + FansCount * GetFanLedCount(fanType));
        }

        private static byte GetFanLedCount(PlatinumCoolerFanType fanType)
        {
            switch (fanType)
            {
                case PlatinumCoolerFanType.ML:
                    return 4;
                case PlatinumCoolerFanType.HD:
                    return 12;
                case PlatinumCoolerFanType.LL:
                    return 16;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Reflects the indexes across the middle of their range, reversing an effect's direction.
        /// </summary>
        internal static byte[] Mirror(this byte[] values)
        {
            byte mirroringValue = (byte)(values.Max() + values.Min());

            return Mirror(values, mirroringValue);
        }

        /// <summary>
        /// Changes the array in place and returns it.
        /// </summary>
        internal static byte[] Mirror(this byte[] values, byte mirroringValue)
        {
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = (byte)(mirroringValue - values[i]);
            }

            return values;
        }

        /// <summary>
        /// Mixes color into backColor; amount 1 gives color, 0 gives backColor.
        /// </summary>
        public static RgbColor Blend(this RgbColor color, RgbColor backColor, double amount)
        {
            byte red = (byte)((color.Red * amount) + (backColor.Red * (1 - amount)));
            byte green = (byte)((color.Green * amount) + (backColor.Green * (1 - amount)));
            byte blue = (byte)((color.Blue * amount) + (backColor.Blue * (1 - amount)));
            return new RgbColor(red, green, blue);
        }
    }
}
