/*
 * Builds HD visor settings as one OutgoingLedSettings holding a palette, a palette index list and
 * mode settings. GetSettings picks either the alternating builder or the random builder. Both
 * builders fill the palette with a default color, blend the first two preference colors into a few
 * slots, attach the same index list and add three cycles, the first timed by GetRandomLFO. Only
 * the random builder also names two palette slots as random color indexes.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using System;

namespace CyvaVan.Module.PlatinumCooler.Led.Hardware
{
    /// <summary>
    /// Visor settings for HD fans: a 44-entry palette whose slots 1..42 are swept by
    /// a ping-pong cycle, with slots 0 and 43 as the outer endpoints.
    /// </summary>
    internal static class VisorEffectHD
    {
        public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
        {
            // Only Alternating takes this branch; every other color mode builds the random
            // variant.
            if (preferences.ColorMode == PlatinumDeviceLedColorMode.Alternating)
            {
                return GetAlternatingSettings(preferences);
            }

            return GetRandomSettings(preferences);
        }

        public static OutgoingLedSettings GetAlternatingSettings(PlatinumDeviceLedPreferences preferences)
        {
            OutgoingLedSettings settings = new OutgoingLedSettings();
            OutgoingLedPaletteColorSettings paletteSettings = new OutgoingLedPaletteColorSettings();
            RgbColor color0 = preferences.GetColor(0);
            RgbColor color1 = preferences.GetColor(1);

            RgbColor white = new RgbColor();

            // All 44 slots are created before the indexed writes below, which need slot 43 to
            // exist. Every slot not written afterwards keeps the default fill.
            for (int i = 0; i < 44; i++)
            {
                paletteSettings.Colors.Add(white);
            }

            // The two endpoints get mirrored blends of the same colors: weight 0.9 here and 0.1
            // for slot 43.
            paletteSettings.Colors[0] = HardwareLedHelper.Blend(color0, color1, 0.9);
            paletteSettings.Colors[43] = HardwareLedHelper.Blend(color0, color1, 0.1);

            settings.PaletteSettings = paletteSettings;

            // All 40 entries lie between 2 and 41, inside the ping-pong range, and the random
            // builder passes the identical list.
            settings.IndexSettings = new OutgoingLedPaletteIndexSettings(new byte[] { 17, 14, 15, 16, 10, 11, 12, 13, 2, 3, 4, 5, 6, 7, 8, 9, 29, 28, 27, 26, 25, 24, 23, 22, 21, 20, 19, 18, 41, 40, 39, 38, 37, 36, 35, 34, 33, 32, 31, 30 });

            OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);

            modeSettings.EffectType = preferences.EffectType;
            // Cycles go in this order: ping-pong over 1..42, a copy cycle over 0..1 at rate 84,
            // then one over 42..43 at rate 1. With Medium speed the first rate is 4912.
            modeSettings.Cycles.Add(new LedCycleSettings() { Mode = LedCycleMode.PingPongTwoColors, Rate = GetRandomLFO(preferences.Speed), FirstIndex = 1, LastIndex = 42 });
            modeSettings.Cycles.Add(new LedCycleSettings() { Mode = LedCycleMode.CopyAllUp, Rate = 84, FirstIndex = 0, LastIndex = 1 });
            modeSettings.Cycles.Add(new LedCycleSettings() { Mode = LedCycleMode.CopyAllDown, Rate = 1, FirstIndex = 42, LastIndex = 43 });

            settings.ModeSettings = modeSettings;

            return settings;
        }

        private static UInt16 GetLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 7400;

                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 4912;

                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 2500;

                default:
                    return 0;
            }
        }

        public static OutgoingLedSettings GetRandomSettings(PlatinumDeviceLedPreferences preferences)
        {
            OutgoingLedSettings settings = new OutgoingLedSettings();
            OutgoingLedPaletteColorSettings paletteSettings = new OutgoingLedPaletteColorSettings();
            RgbColor color0 = preferences.GetColor(0);
            RgbColor color1 = preferences.GetColor(1);

            RgbColor white = new RgbColor();

            for (int i = 0; i < 44; i++)
            {
                paletteSettings.Colors.Add(white);
            }

            // The chained assignment stores the 0.75 blend in both slot 0 and slot 1. Slot 42 gets
            // the 0.25 blend, and slot 43 keeps the default fill.
            paletteSettings.Colors[0] = paletteSettings.Colors[1] = HardwareLedHelper.Blend(color0, color1, 0.75);
            paletteSettings.Colors[42] = HardwareLedHelper.Blend(color0, color1, 0.25);

            settings.PaletteSettings = paletteSettings;

            settings.IndexSettings = new OutgoingLedPaletteIndexSettings(new byte[] { 17, 14, 15, 16, 10, 11, 12, 13, 2, 3, 4, 5, 6, 7, 8, 9, 29, 28, 27, 26, 25, 24, 23, 22, 21, 20, 19, 18, 41, 40, 39, 38, 37, 36, 35, 34, 33, 32, 31, 30 });

            OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);

            modeSettings.EffectType = preferences.EffectType;
            modeSettings.Cycles.Add(new LedCycleSettings() { Mode = LedCycleMode.PingPongTwoColors, Rate = GetRandomLFO(preferences.Speed), FirstIndex = 1, LastIndex = 42 });
            // The two random color indexes name the outer slots 0 and 43. The cycle list matches
            // the alternating builder's.
            modeSettings.RandomColorIndex0 = 0;
            modeSettings.Cycles.Add(new LedCycleSettings() { Mode = LedCycleMode.CopyAllUp, Rate = 84, FirstIndex = 0, LastIndex = 1 });
            modeSettings.RandomColorIndex1 = 43;
            modeSettings.Cycles.Add(new LedCycleSettings() { Mode = LedCycleMode.CopyAllDown, Rate = 1, FirstIndex = 42, LastIndex = 43 });

            settings.ModeSettings = modeSettings;

            return settings;
        }

        /// <summary>
        /// Speed table used by both builders: Fast 7400, Medium 4912, Slow 2500, and 0 for any
        /// other speed, which then becomes the ping-pong rate.
        /// </summary>
        private static UInt16 GetRandomLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 7400;

                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 4912;

                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 2500;

                default:
                    return 0;
            }
        }
    }
}
