/*
 * Builds the LED settings for a clock-style effect on Platinum cooler fans. GetSettings picks one
 * of two builders from the colour mode. GetFixedSettings colours only palette slot 0, and
 * GetRandomSettings fills every slot with the first user colour. Both builders size the palette
 * from HardwareLedHelper.GetMaxLedCount and map LEDs through a hard-coded 48-entry index table,
 * mirrored when the direction is not Forward. Each adds two cycles: a speed-driven BlendCopyUp and
 * a CopyAllDown or CopyAllUp at a fixed rate of 48. All methods are static and share no state, so
 * each call returns a new, independent OutgoingLedSettings.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumCooler.Led.Hardware
{
    internal static class ClockEffectLL
    {
        public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
        {
            // Only Alternating gets the fixed layout; every other colour mode, including any added
            // later, falls through to the random layout.
            if (preferences.ColorMode == PlatinumDeviceLedColorMode.Alternating)
                return GetFixedSettings(preferences);
            return GetRandomSettings(preferences);
        }

        /// <summary>
        /// Builds the Alternating layout. The palette is all default colour except slot 0, which
        /// holds the user's first colour. The first cycle works over slots 0 to maxLedCount - 1,
        /// and the second over 1 to maxLedCount.
        /// </summary>
        public static OutgoingLedSettings GetFixedSettings(PlatinumDeviceLedPreferences preferences)
        {
            OutgoingLedSettings outgoingLedSettings = new OutgoingLedSettings();
            OutgoingLedPaletteColorSettings paletteColorSettings = new OutgoingLedPaletteColorSettings();
            RgbColor transparent = default(RgbColor);
            // Drives the palette size, the index mirror pivot and both cycle ranges, so they all
            // stay consistent for the fan type.
            byte maxLedCount = HardwareLedHelper.GetMaxLedCount(preferences.FanType);
            // Uses <= rather than <, so maxLedCount + 1 entries are added; a count of 16 gives
            // slots 0 to 16, which keeps LastIndex = maxLedCount in the second cycle inside the
            // palette.
            for (int i = 0; i <= maxLedCount; i++)
                paletteColorSettings.Colors.Add(transparent);
            // Must run after the fill loop, because before it the list is empty and index 0 would
            // be out of range.
            paletteColorSettings.Colors[0] = preferences.GetColor(0);
            outgoingLedSettings.PaletteSettings = paletteColorSettings;
            outgoingLedSettings.IndexSettings = GetIndexes(preferences.FanType, preferences.Direction, maxLedCount);
            OutgoingLedModeSettings mode = new OutgoingLedModeSettings(preferences.Brightness)
            {
                EffectType = preferences.EffectType
            };
            // The byte cast of maxLedCount - 1 wraps to 255 if the count is 0; for a count of 16
            // the range is 0 to 15.
            mode.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.BlendCopyUp,
                Rate = GetLFO(preferences.Speed),
                FirstIndex = 0,
                LastIndex = (byte)((int)maxLedCount - 1)
            });
            // Its range is the first cycle's range shifted up by one, so the two cycles overlap on
            // slots 1 to maxLedCount - 1.
            mode.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.CopyAllDown,
                Rate = 48,
                FirstIndex = 1,
                LastIndex = maxLedCount
            });
            outgoingLedSettings.ModeSettings = mode;
            return outgoingLedSettings;
        }

        /// <summary>
        /// Forward returns the table unchanged; any other direction value gets a mirrored copy from
        /// HardwareLedHelper.Mirror. The table always has 48 entries, whatever count or fan type is
        /// passed.
        /// </summary>
        private static OutgoingLedPaletteIndexSettings GetIndexes(PlatinumCoolerFanType fanType, PlatinumDeviceLedEffectDirection effectDirection, int count)
        {
            byte[] array = new byte[48]
            {
        (byte) 15,
        (byte) 12,
        (byte) 13,
        (byte) 14,
        (byte) 5,
        (byte) 6,
        (byte) 7,
        (byte) 8,
        (byte) 9,
        (byte) 10,
        (byte) 11,
        (byte) 0,
        (byte) 1,
        (byte) 2,
        (byte) 3,
        (byte) 4,
        (byte) 31,
        (byte) 30,
        (byte) 29,
        (byte) 28,
        (byte) 27,
        (byte) 26,
        (byte) 25,
        (byte) 24,
        (byte) 23,
        (byte) 22,
        (byte) 21,
        (byte) 20,
        (byte) 19,
        (byte) 18,
        (byte) 17,
        (byte) 16,
        (byte) 47,
        (byte) 46,
        (byte) 45,
        (byte) 44,
        (byte) 43,
        (byte) 42,
        (byte) 41,
        (byte) 40,
        (byte) 39,
        (byte) 38,
        (byte) 37,
        (byte) 36,
        (byte) 35,
        (byte) 34,
        (byte) 33,
        (byte) 32
            };
            // The pivot is count - 1, taken through byte, so a maxLedCount of 16 mirrors around 15
            // and a count of 0 wraps to 255.
            return new OutgoingLedPaletteIndexSettings(effectDirection == PlatinumDeviceLedEffectDirection.Forward ? array : HardwareLedHelper.Mirror(array, (byte)((int)(byte)count - 1)));
        }

        /// <summary>
        /// Maps each speed to a cycle rate, with Slow highest and Fast lowest; a speed outside the
        /// three named cases yields 0.
        /// </summary>
        private static ushort GetLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 6300;
                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 3150;
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 1664;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Used for every colour mode except Alternating. Every palette slot starts as the first
        /// user colour. The first cycle runs from slot 1 upward, and a second cycle copies over
        /// only slots 0 to 1.
        /// </summary>
        public static OutgoingLedSettings GetRandomSettings(PlatinumDeviceLedPreferences preferences)
        {
            OutgoingLedSettings outgoingLedSettings = new OutgoingLedSettings();
            OutgoingLedPaletteColorSettings paletteColorSettings = new OutgoingLedPaletteColorSettings();
            RgbColor color = preferences.GetColor(0);
            byte maxLedCount = HardwareLedHelper.GetMaxLedCount(preferences.FanType);
            // Same maxLedCount + 1 sizing as the fixed path, so LastIndex = maxLedCount stays in
            // range.
            for (int i = 0; i <= maxLedCount; i++)
                paletteColorSettings.Colors.Add(color);
            outgoingLedSettings.PaletteSettings = paletteColorSettings;
            outgoingLedSettings.IndexSettings = GetRandomIndexes(preferences.FanType, preferences.Direction, maxLedCount);
            OutgoingLedModeSettings mode = new OutgoingLedModeSettings(preferences.Brightness)
            {
                EffectType = preferences.EffectType,
                RandomColorIndex0 = 0
            };
            // Starts at slot 1 rather than 0, and its upper bound is maxLedCount itself, not
            // maxLedCount - 1 as in the fixed path.
            mode.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.BlendCopyUp,
                Rate = GetRandomLFO(preferences.Speed),
                FirstIndex = 1,
                LastIndex = maxLedCount
            });
            mode.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.CopyAllUp,
                Rate = 48,
                FirstIndex = 0,
                LastIndex = 1
            });
            outgoingLedSettings.ModeSettings = mode;
            return outgoingLedSettings;
        }

        /// <summary>
        /// Each entry is one greater than the matching entry in GetIndexes. This keeps the table in
        /// step with the random cycle, which starts at slot 1.
        /// </summary>
        private static OutgoingLedPaletteIndexSettings GetRandomIndexes(PlatinumCoolerFanType fanType, PlatinumDeviceLedEffectDirection effectDirection, int count)
        {
            byte[] array = new byte[48]
            {
        (byte) 16,
        (byte) 13,
        (byte) 14,
        (byte) 15,
        (byte) 6,
        (byte) 7,
        (byte) 8,
        (byte) 9,
        (byte) 10,
        (byte) 11,
        (byte) 12,
        (byte) 1,
        (byte) 2,
        (byte) 3,
        (byte) 4,
        (byte) 5,
        (byte) 32,
        (byte) 31,
        (byte) 30,
        (byte) 29,
        (byte) 28,
        (byte) 27,
        (byte) 26,
        (byte) 25,
        (byte) 24,
        (byte) 23,
        (byte) 22,
        (byte) 21,
        (byte) 20,
        (byte) 19,
        (byte) 18,
        (byte) 17,
        (byte) 48,
        (byte) 47,
        (byte) 46,
        (byte) 45,
        (byte) 44,
        (byte) 43,
        (byte) 42,
        (byte) 41,
        (byte) 40,
        (byte) 39,
        (byte) 38,
        (byte) 37,
        (byte) 36,
        (byte) 35,
        (byte) 34,
        (byte) 33
            };
            // Mirrors around count + 1 rather than the fixed path's count - 1; a maxLedCount of 16
            // gives a pivot of 17.
            return new OutgoingLedPaletteIndexSettings(effectDirection == PlatinumDeviceLedEffectDirection.Forward ? array : HardwareLedHelper.Mirror(array, (byte)((int)(byte)count + 1)));
        }

        /// <summary>
        /// Returns the same values as GetLFO; the two are separate methods, so editing one leaves
        /// the other unchanged.
        /// </summary>
        private static ushort GetRandomLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 6300;
                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 3150;
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 1664;
                default:
                    return 0;
            }
        }
    }
}
