/*
 * Builds ML visor settings in the same shape as the other fan builders. GetSettings routes the
 * Alternating color mode to one builder and every other mode to the random builder. Each builder
 * fills the palette with a default color, writes blends of the first two preference colors into a
 * few slots, appends a 24-entry index list and adds three cycles whose first rate comes from
 * GetRandomLFO. Unlike the HD and LL builders, these add the index list with AddRange to a
 * parameterless OutgoingLedPaletteIndexSettings rather than passing it to the constructor.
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
    /// Visor settings for ML fans. This is the smallest layout: a 28-entry palette, a sweep
    /// over slots 1..26, and endpoints at 0 and 27.
    /// </summary>
    internal static class VisorEffectML
    {
        public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
        {
            // Any color mode other than Alternating, including unexpected values, yields the
            // random variant.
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

            // All 28 slots are added before slots 0 and 27 are overwritten, and the remaining
            // slots keep the default fill.
            for (int i = 0; i < 28; i++)
            {
                paletteSettings.Colors.Add(white);
            }

            // Slot 0 gets Blend with weight 0.9 and slot 27 with 0.1, mirrored weights on the same
            // two colors.
            paletteSettings.Colors[0] = HardwareLedHelper.Blend(color0, color1, 0.9);
            paletteSettings.Colors[27] = HardwareLedHelper.Blend(color0, color1, 0.1);

            settings.PaletteSettings = paletteSettings;

            OutgoingLedPaletteIndexSettings indexSettings = new OutgoingLedPaletteIndexSettings();

            // The 24 entries run between 2 and 25, inside the 1..26 ping-pong range, and the
            // random builder uses the same values.
            byte[] indexes = { 17, 14, 15, 16, 10, 11, 12, 13, 2, 3, 4, 5, 6, 7, 8, 9, 18, 19, 20, 21, 22, 23, 24, 25 };

            indexSettings.Indexes.AddRange(indexes);

            settings.IndexSettings = indexSettings;

            OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);

            modeSettings.EffectType = preferences.EffectType;
            // Cycle order: ping-pong over 1..26, a copy over 0..1 at rate 26, then a copy over
            // 26..27 at rate 1. With Fast speed the ping-pong Rate is 6950.
            modeSettings.Cycles.Add(new LedCycleSettings() { Mode = LedCycleMode.PingPongTwoColors, Rate = GetRandomLFO(preferences.Speed), FirstIndex = 1, LastIndex = 26 });
            modeSettings.Cycles.Add(new LedCycleSettings() { Mode = LedCycleMode.CopyAllUp, Rate = 26, FirstIndex = 0, LastIndex = 1 });
            modeSettings.Cycles.Add(new LedCycleSettings() { Mode = LedCycleMode.CopyAllDown, Rate = 1, FirstIndex = 26, LastIndex = 27 });

            settings.ModeSettings = modeSettings;

            return settings;
        }
        /// <summary>
        /// Speed table for ML. An unlisted speed gives 0.
        /// </summary>
        private static UInt16 GetLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 6950;

                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 4350;

                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 2300;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Uses the same index list and cycles as the alternating builder; only the palette blends
        /// and the random color indexes differ.
        /// </summary>
        public static OutgoingLedSettings GetRandomSettings(PlatinumDeviceLedPreferences preferences)
        {
            OutgoingLedSettings settings = new OutgoingLedSettings();
            OutgoingLedPaletteColorSettings paletteSettings = new OutgoingLedPaletteColorSettings();
            RgbColor color0 = preferences.GetColor(0);
            RgbColor color1 = preferences.GetColor(1);

            RgbColor white = new RgbColor();

            for (int i = 0; i < 28; i++)
            {
                paletteSettings.Colors.Add(white);
            }

            // Through the chained assignment, slots 0 and 1 both hold the 0.75 blend. Slot 26
            // holds the 0.25 blend, and slot 27 keeps the default fill.
            paletteSettings.Colors[0] = paletteSettings.Colors[1] = HardwareLedHelper.Blend(color0, color1, 0.75);
            paletteSettings.Colors[26] = HardwareLedHelper.Blend(color0, color1, 0.25);

            settings.PaletteSettings = paletteSettings;

            OutgoingLedPaletteIndexSettings indexSettings = new OutgoingLedPaletteIndexSettings();

            byte[] indexes = { 17, 14, 15, 16, 10, 11, 12, 13, 2, 3, 4, 5, 6, 7, 8, 9, 18, 19, 20, 21, 22, 23, 24, 25 };

            indexSettings.Indexes.AddRange(indexes);

            settings.IndexSettings = indexSettings;

            OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);

            modeSettings.EffectType = preferences.EffectType;
            modeSettings.Cycles.Add(new LedCycleSettings() { Mode = LedCycleMode.PingPongTwoColors, Rate = GetRandomLFO(preferences.Speed), FirstIndex = 1, LastIndex = 26 });
            // The random color indexes are the outer slots 0 and 27. They are properties separate
            // from the Cycles list being filled around them.
            modeSettings.RandomColorIndex0 = 0;
            modeSettings.Cycles.Add(new LedCycleSettings() { Mode = LedCycleMode.CopyAllUp, Rate = 26, FirstIndex = 0, LastIndex = 1 });
            modeSettings.RandomColorIndex1 = 27;
            modeSettings.Cycles.Add(new LedCycleSettings() { Mode = LedCycleMode.CopyAllDown, Rate = 1, FirstIndex = 26, LastIndex = 27 });

            settings.ModeSettings = modeSettings;

            return settings;
        }

        /// <summary>
        /// Ping-pong rate per speed for ML. Fast 6950, Medium 4350, Slow 2300, and 0
        /// otherwise.
        /// </summary>
        private static UInt16 GetRandomLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            // Both builders read the ping-pong rate from this switch, so editing a value here
            // changes the alternating and random variants together.
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 6950;

                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 4350;

                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 2300;

                default:
                    return 0;
            }
        }
    }
}
