/*
 * Builds the outgoing LED settings for a color wave on this device variant from the user's LED
 * preferences. The result has three parts: a palette of colors, a table of palette indexes, and
 * mode settings that hold brightness, effect type and palette cycles. GetSettings calls the
 * alternating builder when ColorMode is Alternating and the random builder for any other value.
 * Both builders fill the palette with black first and then paint short bands of the chosen colors
 * at fixed offsets. For that reason, the cycle ranges set later must stay inside the palette
 * length each builder picks.
 */
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumCooler.Led.Hardware
{
    internal static class ColorWaveEffectLL
    {
        /// <summary>
        /// Any ColorMode value other than Alternating falls through to the random layout.
        /// </summary>
        public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
        {
            return preferences.ColorMode == PlatinumDeviceLedColorMode.Alternating
                ? GetAlternatingSettings(preferences)
                : GetRandomSettings(preferences);
        }

        /// <summary>
        /// Builds a 38-entry palette with color 0 at entries 0–3 and color 1 at entries 19–22. It
        /// adds one BlendShiftUp cycle that spans the whole palette.
        /// </summary>
        public static OutgoingLedSettings GetAlternatingSettings(PlatinumDeviceLedPreferences preferences)
        {
            var settings = new OutgoingLedSettings();

            var paletteSettings = new OutgoingLedPaletteColorSettings();
            var blackColor = new RgbColor();

            // The black fill has to come first because FillPalette assigns by index, and the List
            // indexer throws ArgumentOutOfRangeException for entries that were never added.
            for (int i = 0; i < 38; i++)
            {
                paletteSettings.Colors.Add(blackColor);
            }

            // With start 0 and count 4, this writes a half blend at 0, color 0 at 1 and 2, and a
            // half blend at 3. The next call does the same at entries 19 to 22.
            FillPalette(paletteSettings.Colors, preferences.GetColor(0), blackColor, 0, 4);
            FillPalette(paletteSettings.Colors, preferences.GetColor(1), blackColor, 19, 4);

            settings.PaletteSettings = paletteSettings;

            byte[] indexSettings =
            {
                15, 12, 13, 14,
                5, 6, 7, 8,  9,  10, 11,
                0, 1, 2, 3, 4,

                33, 32, 31, 30,
                29, 28, 27, 26, 25, 24, 23,
                22, 21, 20, 19, 18,

                15, 14, 13, 12,
                11, 10, 9, 8, 7, 6, 5, 4,
                3, 2, 1, 0
            };

            // Forward passes the table as written. Any other direction passes the result of
            // HardwareLedHelper.Mirror on it.
            settings.IndexSettings = new OutgoingLedPaletteIndexSettings(preferences.Direction == PlatinumDeviceLedEffectDirection.Forward
                    ? indexSettings
                    : HardwareLedHelper.Mirror(indexSettings));

            var modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
            modeSettings.EffectType = preferences.EffectType;

            // LastIndex 37 is the last palette entry, so if the palette size above changes, this
            // bound must change with it.
            modeSettings.Cycles.Add(new LedCycleSettings
            {
                Mode = LedCycleMode.BlendShiftUp,
                Rate = GetLFO(preferences.Speed),
                FirstIndex = 0,
                LastIndex = 37,
            });
            settings.ModeSettings = modeSettings;

            return settings;
        }

        /// <summary>
        /// Writes count consecutive entries starting at index: a 50 percent blend of foreground and
        /// background at each end, with plain foreground in between. The index parameter is a copy,
        /// so its increments never reach the caller. When count is below 2 the loop is skipped, but
        /// two entries are still written. The list must already hold enough entries for every
        /// write.
        /// </summary>
        private static void FillPalette(System.Collections.Generic.List<RgbColor> palette, RgbColor foregroundColor, RgbColor backgroundColor, byte index, int count)
        {
            palette[index++] = HardwareLedHelper.Blend(foregroundColor, backgroundColor, 0.5);

            for (int i = 0; i < count - 2; i++)
            {
                palette[index++] = foregroundColor;
            }

            palette[index++] = HardwareLedHelper.Blend(foregroundColor, backgroundColor, 0.5);
        }

        /// <summary>
        /// Any speed not matched by a case returns 0.
        /// </summary>
        private static ushort GetLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 2850;
                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 1950;
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 1100;
            }

            return 0;
        }

        /// <summary>
        /// The loop runs i from 0 through 43 inclusive, giving 44 entries. The first chosen color
        /// goes at 1–3 and the second at 23–25. Entries 0 and 22 stay black here and are the ones
        /// assigned to RandomColorIndex0 and RandomColorIndex1 below.
        /// </summary>
        public static OutgoingLedSettings GetRandomSettings(PlatinumDeviceLedPreferences preferences)
        {
            var settings = new OutgoingLedSettings();

            var paletteSettings = new OutgoingLedPaletteColorSettings();
            var color1 = preferences.GetColor(0);
            var color2 = preferences.GetColor(1);
            var blackColor = new RgbColor();

            for (int i = 0; i <= 43; i++)
            {
                paletteSettings.Colors.Add(blackColor);
            }

            int o;
            o = 1;
            paletteSettings.Colors[o++] = color1;
            paletteSettings.Colors[o++] = color1;
            paletteSettings.Colors[o++] = color1;

            o = 23;
            paletteSettings.Colors[o++] = color2;
            paletteSettings.Colors[o++] = color2;
            paletteSettings.Colors[o++] = color2;

            settings.PaletteSettings = paletteSettings;

            byte[] indexSettings =
            {
                20, 17, 18, 19,
                10, 11, 12, 13, 14, 15,
                 4,  5,  6,  7,  8,  9,
                42, 41, 40, 39, 38, 37,
                36, 35, 34, 33, 32, 31,
                30, 29, 28, 27,

                20, 19, 18, 17,
                16, 15, 14, 13,
                12, 11, 10, 9,
                 8,  7,  6,  5,
            };
            // For this table Max is 42 and Min is 4, so indexSettingsMid is 42 + 4 + 1 = 47.
            // Unlike the alternating layout, Mirror is called with this extra value.
            var indexSettingsMax = indexSettings.Max(v => v);
            var indexSettingsMin = indexSettings.Min(v => v);
            var indexSettingsMid = (byte)(indexSettingsMax + indexSettingsMin + 1);

            settings.IndexSettings = new OutgoingLedPaletteIndexSettings(preferences.Direction == PlatinumDeviceLedEffectDirection.Forward
                    ? indexSettings
                    : HardwareLedHelper.Mirror(indexSettings, indexSettingsMid));

            var modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
            modeSettings.EffectType = preferences.EffectType;

            // blend 1st color range with black
            modeSettings.Cycles.Add(new LedCycleSettings
            {
                Mode = LedCycleMode.BlendShiftUp,
                Rate = GetRandomLFO(preferences.Speed),
                FirstIndex = 1,
                LastIndex = 20,
            });
            // Entry 0 is also the start of the CopyAllUp range 0 to 3 added next.
            modeSettings.RandomColorIndex0 = 0;

            modeSettings.Cycles.Add(new LedCycleSettings
            {
                Mode = LedCycleMode.CopyAllUp,
                Rate = 20,
                FirstIndex = 0,
                LastIndex = 3,
            });

            // blend 2nd color range with black
            modeSettings.Cycles.Add(new LedCycleSettings
            {
                Mode = LedCycleMode.BlendShiftUp,
                Rate = GetRandomLFO(preferences.Speed),
                FirstIndex = 23,
                LastIndex = 42,
            });
            // Entry 22 likewise starts the CopyAllUp range 22 to 25, which overlaps entries 23 to
            // 25 where the second color was written.
            modeSettings.RandomColorIndex1 = 22;

            modeSettings.Cycles.Add(new LedCycleSettings
            {
                Mode = LedCycleMode.CopyAllUp,
                Rate = 20,
                FirstIndex = 22,
                LastIndex = 25,
            });

            settings.ModeSettings = modeSettings;
            return settings;
        }

        /// <summary>
        /// Returns the same rate as GetLFO for each speed, and 0 for any unmatched speed.
        /// </summary>
        private static ushort GetRandomLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 2850;
                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 1950;
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 1100;
            }

            return 0;
        }
    }
}
