/*
 * Builds OutgoingLedSettings from LED preferences. GetSettings sends the Alternating color mode to
 * GetAlternatingSettings and every other mode to GetRandomSettings. Each branch lays out runs of a
 * color between blank entries and starts the index settings at palette entry 0. Each branch also
 * adds a BlendShiftUp cycle whose rate comes from GetLFO, and the second branch adds a fixed-rate
 * copy cycle as well.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.Led.Hardware.Effects
{
    internal static class ColorPulseEffect
    {
        public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
        {
            if (preferences.ColorMode == PlatinumDeviceLedColorMode.Alternating)
            {
                return GetAlternatingSettings(preferences);
            }
            else
            {
                return GetRandomSettings(preferences);
            }
        }

        /// <summary>
        /// Walks the preferred colors from last to first, gives each one an eight-entry block from
        /// AddColors, and cycles over the whole palette.
        /// </summary>
        private static OutgoingLedSettings GetAlternatingSettings(PlatinumDeviceLedPreferences preferences)
        {
            OutgoingLedSettings settings = new OutgoingLedSettings();

            byte count = (byte)preferences.Colors.Length;
            OutgoingLedPaletteColorSettings palette = new OutgoingLedPaletteColorSettings();
            RgbColor backgroundColor = new RgbColor();
            RgbColor foregroundColor;
            for (int index = count - 1; index >= 0; index--)
            {
                foregroundColor = preferences.GetColor(index);
                AddColors(palette, foregroundColor, backgroundColor);
            }
            settings.PaletteSettings = palette;

            // count becomes the palette length. For example, two colors give 16 entries, so
            // LastIndex is 15.
            count *= 8;
            settings.IndexSettings = new OutgoingLedPaletteIndexSettings(0, HardwareLedHelper.GetMaxLedCount());

            OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
            modeSettings.EffectType = preferences.EffectType;
            modeSettings.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.BlendShiftUp,
                Rate = GetLFO(preferences.Speed),
                FirstIndex = 0,
                LastIndex = (byte)(count - 1)
            });
            settings.ModeSettings = modeSettings;

            return settings;
        }

        /// <summary>
        /// Appends exactly eight entries: background, six foreground, background. The multiplier of
        /// 8 in GetAlternatingSettings depends on this count.
        /// </summary>
        private static void AddColors(OutgoingLedPaletteColorSettings palette, RgbColor foregroundColor, RgbColor backgroundColor)
        {
            palette.Colors.Add(backgroundColor);
            for (int index = 0; index < 6; index++)
            {
                palette.Colors.Add(foregroundColor);
            }
            palette.Colors.Add(backgroundColor);
        }

        /// <summary>
        /// Uses only the first preferred color, in a nine-entry palette laid out as blank, blank,
        /// six copies of the color, blank.
        /// </summary>
        private static OutgoingLedSettings GetRandomSettings(PlatinumDeviceLedPreferences preferences)
        {
            OutgoingLedSettings settings = new OutgoingLedSettings();
            OutgoingLedPaletteColorSettings palette = new OutgoingLedPaletteColorSettings();
            RgbColor foregroundColor = preferences.GetColor(0);
            RgbColor backgroundColor = new RgbColor();
            for (int index = 0; index <= 8; index++)
            {
                palette.Colors.Add(backgroundColor);
            }
            // Overwrites entries 2 to 7 with the color, leaving entries 0, 1 and 8 blank.
            for (int index = 2; index < 2 + 6; index++)
            {
                palette.Colors[index] = foregroundColor;
            }
            settings.PaletteSettings = palette;

            settings.IndexSettings = new OutgoingLedPaletteIndexSettings(0, HardwareLedHelper.GetMaxLedCount());

            OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
            modeSettings.EffectType = preferences.EffectType;
            // The speed-rate blend cycle spans entries 0 to 7, so the blank entry 8 lies outside
            // it.
            modeSettings.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.BlendShiftUp,
                Rate = GetLFO(preferences.Speed),
                FirstIndex = 0,
                LastIndex = 7
            });
            // Entry 8 is named as RandomColorIndex0. The CopyAllDown cycle at fixed rate 8 spans
            // entries 2 to 8, which covers entry 8 and all six colored entries.
            modeSettings.RandomColorIndex0 = 8;
            modeSettings.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.CopyAllDown,
                Rate = 8,
                FirstIndex = 2,
                LastIndex = 8
            });
            settings.ModeSettings = modeSettings;
            return settings;
        }

        /// <summary>
        /// Maps the speed to the cycle rate, with larger values for slower speeds. Speeds not
        /// listed give 0.
        /// </summary>
        private static ushort GetLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 816;
                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 408;
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 272;
                default:
                    return 0;
            }
        }
    }
}
