/*
 * Builds color-wave LED settings for HD fans. GetSettings chooses the alternating or the random
 * layout by color mode. Each layout fills a palette of default (black) slots with short colored
 * bands and maps a fixed 40-entry index table onto it, reversed by HardwareLedHelper.Mirror when
 * the direction is not Forward. Each then adds a brightness-based mode with a blend-shift-up
 * cycle. FillPalette draws the alternating bands, and GetLFO and GetRandomLFO give each layout its
 * own speed-to-rate table.
 */
using System.Collections.Generic;

using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;

using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;

using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using CyvaVan.Module.PlatinumDevices.Common.Enums;

namespace CyvaVan.Module.PlatinumCooler.Led.Hardware
{
    internal static class ColorWaveEffectHD
    {
        public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
        {
            // Every mode other than Alternating uses the random layout.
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

            RgbColor colorBlack = new RgbColor();

            // The palette starts as 64 default slots so FillPalette can write into fixed positions
            // through the indexer. The bands then alternate color 0, 1, 0, 1 every 16 slots, and
            // every slot between them stays black.
            for (int index = 0; index < 64; ++index)
            {
                paletteSettings.Colors.Add(colorBlack);
            }

            FillPalette(paletteSettings.Colors, preferences.GetColor(0), colorBlack, 0, 4);
            FillPalette(paletteSettings.Colors, preferences.GetColor(1), colorBlack, 16, 4);
            FillPalette(paletteSettings.Colors, preferences.GetColor(0), colorBlack, 32, 4);
            FillPalette(paletteSettings.Colors, preferences.GetColor(1), colorBlack, 48, 4);

            settings.PaletteSettings = paletteSettings;

            byte[] indexes = new byte[]
            {
                    14, 11, 12, 13, 5,
                    6, 7, 8, 9, 10,
                    11, 0, 1, 2, 3,
                    4, 29, 28, 27, 26,
                    25, 24, 23, 22, 21,
                    20, 19, 18, 41, 40,
                    39, 38, 37, 36, 35,
                    34, 33, 32, 31, 30
            };
            settings.IndexSettings = 
                new OutgoingLedPaletteIndexSettings(
                (preferences.Direction == PlatinumDeviceLedEffectDirection.Forward) ? indexes : HardwareLedHelper.Mirror(indexes));

            OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
            modeSettings.EffectType = preferences.EffectType;
            // The cycle spans slots 0..63, the full palette, since Count is 64 here.
            modeSettings.Cycles.Add(new LedCycleSettings
            {
                Mode = LedCycleMode.BlendShiftUp,
                Rate = GetLFO(preferences.Speed),
                FirstIndex = 0,
                LastIndex = (byte)(paletteSettings.Colors.Count - 1)
            });

            settings.ModeSettings = modeSettings;

            return settings;
        }

        /// <summary>
        /// Writes count slots starting at index: a half-strength blend of foreground and background
        /// at each end, with count-2 full foreground slots between them. For example, index 16 with
        /// count 4 gives a blend at 16, foreground at 17..18 and a blend at 19. With count below 2
        /// it still writes the two end slots, and the list must already hold every target slot, or
        /// its indexer throws ArgumentOutOfRangeException.
        /// </summary>
        private static void FillPalette(List<RgbColor> palette, RgbColor foregroundColor, RgbColor backgroundColor, byte index, int count)
        {
            palette[index++] = HardwareLedHelper.Blend(foregroundColor, backgroundColor, 0.5);

            for (int fillIndex = 0; fillIndex < count - 2; ++fillIndex)
            {
                palette[index++] = foregroundColor;
            }

            palette[index++] = HardwareLedHelper.Blend(foregroundColor, backgroundColor, 0.5);
        }

        /// <summary>
        /// Rates for the alternating layout's cycle; unknown speeds give 0.
        /// </summary>
        private static ushort GetLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 880;

                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 1616;

                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 2320;

                default:
                    return 0;
            }
        }
        
        public static OutgoingLedSettings GetRandomSettings(PlatinumDeviceLedPreferences preferences)
        {
            OutgoingLedSettings settings = new OutgoingLedSettings();

            OutgoingLedPaletteColorSettings paletteSettings = new OutgoingLedPaletteColorSettings();

            RgbColor preferenceColor = preferences.GetColor(0);
            RgbColor randomColor = preferences.GetColor(1);
            RgbColor colorBlack = new RgbColor();

            // The <= bound adds 49 slots, 0 through 48, which matches the cycle's LastIndex of 48
            // below.
            for (int index = 0; index <= 48; ++index)
            {
                paletteSettings.Colors.Add(colorBlack);
            }

            // Three-slot bands at 1..3, 17..19 and 33..35 hold the first, second and first color
            // again; slot 0 and every other slot stay default.
            int paletteIndex = 1;
            paletteSettings.Colors[paletteIndex++] = preferenceColor;
            paletteSettings.Colors[paletteIndex++] = preferenceColor;
            paletteSettings.Colors[paletteIndex++] = preferenceColor;

            paletteIndex = 17;
            paletteSettings.Colors[paletteIndex++] = randomColor;
            paletteSettings.Colors[paletteIndex++] = randomColor;
            paletteSettings.Colors[paletteIndex++] = randomColor;

            paletteIndex = 33;
            paletteSettings.Colors[paletteIndex++] = preferenceColor;
            paletteSettings.Colors[paletteIndex++] = preferenceColor;
            paletteSettings.Colors[paletteIndex++] = preferenceColor;

            settings.PaletteSettings = paletteSettings;

            byte[] indexes = new byte[]
            {
                21, 22, 19, 20, 15,
                16, 17, 18, 7, 8,
                9, 10, 11, 12, 13,
                14, 34, 33, 32, 31,
                30, 29, 28, 27, 26,
                25, 24, 23, 46, 45,
                44, 43, 42, 41, 40,
                39, 38, 37, 36, 35
            };
            settings.IndexSettings =
                new OutgoingLedPaletteIndexSettings(
                (preferences.Direction == PlatinumDeviceLedEffectDirection.Forward) ? indexes : HardwareLedHelper.Mirror(indexes));

            OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
            modeSettings.EffectType = preferences.EffectType;
            // The shift range starts at 1, leaving slot 0 out, and its rate comes from the random
            // table rather than from GetLFO.
            modeSettings.Cycles.Add(new LedCycleSettings
            {
                Mode = LedCycleMode.BlendShiftUp,
                Rate = GetRandomLFO(preferences.Speed),
                FirstIndex = 1,
                LastIndex = 48
            });

            // Slot 0, outside the shift range, is named as RandomColorIndex0. A second cycle
            // copies over slots 0..3 at a fixed rate of 16, covering slot 0 and the first band.
            modeSettings.RandomColorIndex0 = 0;
            modeSettings.Cycles.Add(new LedCycleSettings
            {
                Mode = LedCycleMode.CopyAllUp,
                Rate = 16,
                FirstIndex = 0,
                LastIndex = 3
            });

            settings.ModeSettings = modeSettings;

            return settings;
        }

        /// <summary>
        /// Rates for the random layout's shift cycle; only Slow and Medium differ from GetLFO, and
        /// unknown speeds give 0.
        /// </summary>
        private static ushort GetRandomLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 848;

                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 1536;

                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 2320;

                default:
                    return 0;
            }
        }
    }
}
