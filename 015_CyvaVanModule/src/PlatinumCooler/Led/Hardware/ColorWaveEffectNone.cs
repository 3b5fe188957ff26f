/*
 * Builds color wave LED settings for this variant with the smallest palettes of these layouts.
 * Alternating mode places a color 0 band and a color 1 band 20 entries apart in a 40-entry
 * palette. It keeps a fixed index table and chooses BlendShiftUp or BlendShiftDown from Direction.
 * Any other color mode paints a single band of color 0 into a 43-entry palette and mirrors the
 * index table for non-forward directions. It then adds a blend cycle plus a CopyAllUp cycle that
 * starts at RandomColorIndex0.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumCooler.Led.Hardware
{
    internal static class ColorWaveEffectNone
    {
        public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
        {
            return preferences.ColorMode == PlatinumDeviceLedColorMode.Alternating
                ? GetAlternatingSettings(preferences)
                : GetRandomSettings(preferences);
        }

        /// <summary>
        /// Entries 0–3 take color 0 and entries 20–23 take color 1, each with half blends at both
        /// ends. All other entries stay black.
        /// </summary>
        public static OutgoingLedSettings GetAlternatingSettings(PlatinumDeviceLedPreferences preferences)
        {
            var settings = new OutgoingLedSettings();

            var paletteSettings = new OutgoingLedPaletteColorSettings();
            var blackColor = new RgbColor();

            for (int i = 0; i < 40; i++)
            {
                paletteSettings.Colors.Add(blackColor);
            }

            FillPalette(paletteSettings.Colors, preferences.GetColor(0), blackColor, 0, 4);
            FillPalette(paletteSettings.Colors, preferences.GetColor(1), blackColor, 20, 4);

            settings.PaletteSettings = paletteSettings;

            settings.IndexSettings = new OutgoingLedPaletteIndexSettings(new byte[]
            {
                14, 15, 12, 13,
                5, 6, 7, 8, 9, 10, 11,
                0, 1, 2, 3, 4
            });

            var modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
            modeSettings.EffectType = preferences.EffectType;

            // As in the ML layout, direction changes the shift mode rather than the index table.
            // The range 0 to 39 spans the full 40-entry palette.
            modeSettings.Cycles.Add(new LedCycleSettings
            {
                Mode = preferences.Direction == PlatinumDeviceLedEffectDirection.Forward
                    ? LedCycleMode.BlendShiftUp
                    : LedCycleMode.BlendShiftDown,
                Rate = GetLFO(preferences.Speed),
                FirstIndex = 0,
                LastIndex = 39,
            });
            settings.ModeSettings = modeSettings;

            return settings;
        }

        /// <summary>
        /// Writes a blend, then count minus two foreground entries, then a blend, starting at
        /// index. The caller must already have added at least index plus count entries.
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
        /// Any unmatched speed returns 0.
        /// </summary>
        private static ushort GetLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 2832;
                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 1904;
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 1024;
            }

            return 0;
        }

        /// <summary>
        /// Only color 0 is painted, at entries 1–4. Color 1 is never read in this layout.
        /// </summary>
        public static OutgoingLedSettings GetRandomSettings(PlatinumDeviceLedPreferences preferences)
        {
            var settings = new OutgoingLedSettings();

            var paletteSettings = new OutgoingLedPaletteColorSettings();
            _ = preferences.GetColor(0);
            var blackColor = new RgbColor();

            // The loop runs i from 0 through 42, so the palette has 43 entries and the blend
            // cycle's LastIndex of 40 stays inside it.
            for (int i = 0; i <= 42; i++)
            {
                paletteSettings.Colors.Add(blackColor);
            }

            FillPalette(paletteSettings.Colors, preferences.GetColor(0), blackColor, 1, 4);

            settings.PaletteSettings = paletteSettings;

            byte[] indexSettings =
            {
                21, 22, 19, 20,
                15, 16, 17, 18,
                 7,  8,  9, 10, 11, 12, 13, 14
            };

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
                LastIndex = 40,
            });
            // Entry 0 stays black in the palette and is the first entry of the CopyAllUp range 0
            // to 4 added next.
            modeSettings.RandomColorIndex0 = 0;

            modeSettings.Cycles.Add(new LedCycleSettings
            {
                Mode = LedCycleMode.CopyAllUp,
                Rate = 20,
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
                    return 2848;
                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 2048;
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 848;
            }

            return 0;
        }
    }
}
