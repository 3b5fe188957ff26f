/*
 * Builds color wave LED settings for this device variant, using larger palettes than the other
 * layouts. Alternating mode lays four bands, alternating color 0 and color 1 every 20 entries,
 * across an 80-entry palette. It keeps a fixed index table and handles direction through the cycle
 * mode instead of mirroring. Any other color mode builds a 73-entry palette with three bands and,
 * like the LL and None random builders, mirrors the index table for non-forward directions. Each
 * path takes its rate from its own speed lookup.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumCooler.Led.Hardware
{
    internal static class ColorWaveEffectML
    {
        public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
        {
            return preferences.ColorMode == PlatinumDeviceLedColorMode.Alternating
                ? GetAlternatingSettings(preferences)
                : GetRandomSettings(preferences);
        }

        /// <summary>
        /// Bands start at 0, 20, 40 and 60 and are four entries each. Color 0 fills 0–3 and 40–43,
        /// and color 1 fills 20–23 and 60–63.
        /// </summary>
        public static OutgoingLedSettings GetAlternatingSettings(PlatinumDeviceLedPreferences preferences)
        {
            var settings = new OutgoingLedSettings();

            var paletteSettings = new OutgoingLedPaletteColorSettings();
            var blackColor = new RgbColor();

            // Eighty entries cover indexes 0 to 79, which matches the cycle's LastIndex below.
            // Adding them before FillPalette gives it entries to overwrite.
            for (int i = 0; i < 80; i++)
            {
                paletteSettings.Colors.Add(blackColor);
            }

            FillPalette(paletteSettings.Colors, preferences.GetColor(0), blackColor, 0, 4);
            FillPalette(paletteSettings.Colors, preferences.GetColor(1), blackColor, 20, 4);
            FillPalette(paletteSettings.Colors, preferences.GetColor(0), blackColor, 40, 4);
            FillPalette(paletteSettings.Colors, preferences.GetColor(1), blackColor, 60, 4);

            settings.PaletteSettings = paletteSettings;

            settings.IndexSettings = new OutgoingLedPaletteIndexSettings(new byte[]
            {
                14, 15, 12, 13,
                5, 6, 7, 8, 9, 10, 11,
                0, 1, 2, 3, 4,

                18, 19, 20, 21,
                24, 25, 26, 27
            });

            var modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
            modeSettings.EffectType = preferences.EffectType;

            // Forward shifts up and any other direction shifts down, so the index map is never
            // mirrored.
            modeSettings.Cycles.Add(new LedCycleSettings
            {
                Mode = preferences.Direction == PlatinumDeviceLedEffectDirection.Forward
                    ? LedCycleMode.BlendShiftUp
                    : LedCycleMode.BlendShiftDown,
                Rate = GetLFO(preferences.Speed),
                FirstIndex = 0,
                LastIndex = 79,
            });
            settings.ModeSettings = modeSettings;

            return settings;
        }

        /// <summary>
        /// This is the same band writer as in the other layouts: a blend, then count minus two
        /// foreground entries, then a blend. It overwrites existing list entries starting at index.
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
        /// These rates differ from GetRandomLFO and from the other layouts. Any unmatched speed
        /// gives 0.
        /// </summary>
        private static ushort GetLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 3000;
                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 2048;
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 1170;
            }

            return 0;
        }

        /// <summary>
        /// The loop runs i from 0 through 72 inclusive, giving 73 entries. Bands go at 1–4 with
        /// color 0, 25–28 with color 1, and 49–52 with color 0 again.
        /// </summary>
        public static OutgoingLedSettings GetRandomSettings(PlatinumDeviceLedPreferences preferences)
        {
            var settings = new OutgoingLedSettings();

            var paletteSettings = new OutgoingLedPaletteColorSettings();
            _ = preferences.GetColor(0);
            var blackColor = new RgbColor();

            for (int i = 0; i <= 72; i++)
            {
                paletteSettings.Colors.Add(blackColor);
            }

            FillPalette(paletteSettings.Colors, preferences.GetColor(0), blackColor, 1, 4);
            FillPalette(paletteSettings.Colors, preferences.GetColor(1), blackColor, 25, 4);
            FillPalette(paletteSettings.Colors, preferences.GetColor(0), blackColor, 49, 4);

            settings.PaletteSettings = paletteSettings;

            byte[] indexSettings =
            {
                21, 22, 19, 20,
                15, 16, 17, 18,
                 7,  8,  9, 10, 11, 12, 13, 14,

                27, 28, 29, 30,
                34, 35, 36, 37
            };

            // Here Mirror is called without the extra value that the LL random layout passes.
            settings.IndexSettings = new OutgoingLedPaletteIndexSettings(preferences.Direction == PlatinumDeviceLedEffectDirection.Forward
                    ? indexSettings
                    : HardwareLedHelper.Mirror(indexSettings));

            var modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
            modeSettings.EffectType = preferences.EffectType;

            // blend 1st color range with black
            modeSettings.Cycles.Add(new LedCycleSettings
            {
                Mode = LedCycleMode.BlendShiftUp,
                Rate = GetRandomLFO(preferences.Speed),
                FirstIndex = 1,
                LastIndex = 72,
            });
            // This layout sets only one blend range (entries 1 to 72) and one CopyAllUp range
            // (entries 0 to 4 at rate 24). No RandomColorIndex1 is assigned.
            modeSettings.RandomColorIndex0 = 0;

            modeSettings.Cycles.Add(new LedCycleSettings
            {
                Mode = LedCycleMode.CopyAllUp,
                Rate = 24,
                FirstIndex = 0,
                LastIndex = 4,
            });

            settings.ModeSettings = modeSettings;
            return settings;
        }

        /// <summary>
        /// Any unmatched speed returns 0.
        /// </summary>
        private static ushort GetRandomLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 3550;
                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 2500;
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 1349;
            }

            return 0;
        }
    }
}
