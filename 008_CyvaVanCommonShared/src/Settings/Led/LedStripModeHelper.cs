/*
 * Lookup tables for LED hardware layouts. They map each LED strip mode to its default LED count,
 * its part count and the number of parts to create, map cooling-block group types to LED counts,
 * and classify group types into two families. The returned counts are bytes; the int constants fit
 * because every value is small. Unknown values make the count lookups throw
 * NotImplementedException. GetLedPartCreationCount is the exception: it falls back to 1.
 */
using System;
using CyvaVan.Common.Shared.Utils;

namespace CyvaVan.Common.Shared.Settings.Led
{
    public static class LedStripModeHelper
    {
        /// <summary>
        /// None of these four logo and I/O panel counts is used by the methods below; the
        /// group-type GetLedCount throws for those group types.
        /// </summary>
        public const int JotunLogoLedCount = 4;
        public const int JotunIoPanelLedCount = 18;
        public const int CrystalLogoLedCount = 1;
        public const int CrystalIoPanelLedCount = 5;

        public const int DefaultFanPartCount = 6;
        public const int DefaultSpFanPartCount = 6;
        public const int DefaultLlFanPartCount = 6;
        public const int DefaultMlFanPartCount = 6;
        public const int DefaultStripPartCount = 4;
        public const int DefaultAirflowPartCount = 2;
        public const int DefaultSpecOmegaLedStripPartCount = 1;
        public const int DefaultDramRgbProPartCount = 8;
        public const int DefaultDisconnectedPartCount = 0;

        public const int DefaultFanLedCount = 12;
        public const int DefaultSpFanLedCount = 1;
        public const int DefaultLlFanLedCount = 16;
        public const int DefaultMlFanLedCount = 4;
        public const int DefaultStripLedCount = 10;
        public const int DefaultAirflowLedCount = 6;
        public const int DefaultSpecOmegaLedStripLedCount = 30;
        public const int DefaultDramRgbProLedCount = 10;
        public const int DefaultCpuCoolingBlock = 16;
        public const int DefaultGpuCoolingBlock = 16;
        public const int DefaultPumpReservoir = 10;
        public const int DefaulDisconnectedLedCount = 0;

        /// <summary>
        /// Only CpuCoolingBlock, GpuCoolingBlock and PumpReservoir have a count (16, 16 and 10);
        /// any other group type, including the IoLed and LogoLed types tested by IsJotun, throws
        /// NotImplementedException.
        /// </summary>
        public static byte GetLedCount(this LedStripGroupType mode)
        {
            switch (mode)
            {
                case LedStripGroupType.CpuCoolingBlock:
                    return DefaultCpuCoolingBlock;
                case LedStripGroupType.GpuCoolingBlock:
                    return DefaultGpuCoolingBlock;
                case LedStripGroupType.PumpReservoir:
                    return DefaultPumpReservoir;
                default:
                    throw new NotImplementedException("LedStripModeHelper.LedStripGroupType.GetLedCount");
            }
        }

        /// <summary>
        /// True for exactly two group types, IoLed and LogoLed; IsCrystal below makes the same test
        /// for their Crystal counterparts.
        /// </summary>
        public static bool IsJotun(this LedStripGroupType mode)
        {
            return mode == LedStripGroupType.IoLed
                    || mode == LedStripGroupType.LogoLed;
        }

        public static bool IsCrystal(this LedStripGroupType mode)
        {
            return mode == LedStripGroupType.CrystalIoLed
                    || mode == LedStripGroupType.CrystalLogoLed;
        }

        /// <summary>
        /// Total LEDs for a strip mode; for example RGBLedFan gives 12 and RGBLedLlFan gives 16.
        /// Disconnected gives 0 instead of throwing, so callers can treat it as an empty strip.
        /// </summary>
        public static byte GetLedCount(this LedStripMode mode)
        {
            switch (mode)
            {
                case LedStripMode.RGBLedFan:
                    return DefaultFanLedCount;
                case LedStripMode.RGBLedStrip:
                    return DefaultStripLedCount;
                case LedStripMode.RGBLedSpFan:
                    return DefaultSpFanLedCount;
                case LedStripMode.RGBLedLlFan:
                    return DefaultLlFanLedCount;
                case LedStripMode.RGBLedMlFan:
                    return DefaultMlFanLedCount;
                case LedStripMode.RGBAirflow:
                    return DefaultAirflowLedCount;
                case LedStripMode.RGBSpecOmegaLedStrip:
                    return DefaultSpecOmegaLedStripLedCount;
                case LedStripMode.DramRGBPro:
                    return DefaultDramRgbProLedCount;
                case LedStripMode.Disconnected:
                    return DefaulDisconnectedLedCount;
                default:
                    throw new NotImplementedException("LedStripModeHelper.LedStripMode.GetLedCount");
            }
        }

        /// <summary>
        /// Number of parts for a strip mode; for example RGBLedFan is 12 LEDs in 6 parts and
        /// RGBLedStrip is 10 LEDs in 4 parts. Disconnected has 0 parts.
        /// </summary>
        public static byte GetLedPartCount(this LedStripMode mode)
        {
            switch (mode)
            {
                case LedStripMode.RGBLedFan:
                    return DefaultFanPartCount;
                case LedStripMode.RGBLedStrip:
                    return DefaultStripPartCount;
                case LedStripMode.RGBLedSpFan:
                    return DefaultSpFanPartCount;
                case LedStripMode.RGBLedLlFan:
                    return DefaultLlFanPartCount;
                case LedStripMode.RGBLedMlFan:
                    return DefaultMlFanPartCount;
                case LedStripMode.RGBAirflow:
                    return DefaultAirflowPartCount;
                case LedStripMode.RGBSpecOmegaLedStrip:
                    return DefaultSpecOmegaLedStripPartCount;
                case LedStripMode.DramRGBPro:
                    return DefaultDramRgbProPartCount;
                case LedStripMode.Disconnected:
                    return DefaultDisconnectedPartCount;
                default:
                    throw new NotImplementedException("LedStripModeHelper.GetLedPartsCount");
            }
        }

        /// <summary>
        /// Can differ from GetLedPartCount: only RGBAirflow (2), DramRGBPro (8) and Disconnected
        /// (0) match it. Every other mode, including RGBLedFan with its 6 parts, returns 1, and
        /// unknown modes also return 1 rather than throwing.
        /// </summary>
        public static byte GetLedPartCreationCount(this LedStripMode mode)
        {
            switch (mode)
            {
                case LedStripMode.RGBAirflow:
                    return DefaultAirflowPartCount;
                case LedStripMode.Disconnected:
                    return DefaultDisconnectedPartCount;
                case LedStripMode.DramRGBPro:
                    return DefaultDramRgbProPartCount;
                default:
                    return 1;
            }
        }
    }
}
