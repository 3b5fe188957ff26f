/*
 * Builds OutgoingLedSettings from LED preferences. GetSettings sends the Alternating color mode to
 * GetAlternatingSettings and every other mode to GetRandomSettings. Both branches fill a palette
 * with runs of preferred colors and start the index settings at palette entry 0. Both also add a
 * blend cycle over the colored entries at a rate from GetLFO, and the second branch adds a
 * fixed-rate copy cycle.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.Led.Hardware.Effects
{
    internal static class ColorShiftEffect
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
        /// Gives each preferred color, in order, five entries: four copies of it and a half-way
        /// blend with the next color. The color after the last one is the first.
        /// </summary>
        private static OutgoingLedSettings GetAlternatingSettings(PlatinumDeviceLedPreferences preferences)
        {
            OutgoingLedSettings settings = new OutgoingLedSettings();

            OutgoingLedPaletteColorSettings palette = new OutgoingLedPaletteColorSettings();
            byte count = (byte)preferences.Colors.Length;

            RgbColor colorA, colorB;
            for (int index = 0; index < count; index++)
            {
                colorA = preferences.GetColor(index);
                // With three colors A, B and C the blends are A/B, B/C and C/A, giving 15 entries.
                // With a single color, that color blends with itself.
                colorB = preferences.GetColor(index == count - 1 ? 0 : index + 1);

                palette.Colors.Add(colorA);
                palette.Colors.Add(colorA);
                palette.Colors.Add(colorA);
                palette.Colors.Add(colorA);
                palette.Colors.Add(HardwareLedHelper.Blend(colorA, colorB, 0.5));
            }
            settings.PaletteSettings = palette;

            count *= 5;
            settings.IndexSettings = new OutgoingLedPaletteIndexSettings(0, HardwareLedHelper.GetMaxLedCount());

            OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
            modeSettings.EffectType = preferences.EffectType;
            // LastIndex is taken from the palette's own length, so 15 entries give 14.
            modeSettings.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.BlendShiftDown,
                Rate = GetLFO(preferences.Speed),
                FirstIndex = 0,
                LastIndex = (byte)(palette.Colors.Count - 1)
            });
            settings.ModeSettings = modeSettings;

            return settings;
        }

        /// <summary>
        /// Uses the first two preferred colors in an eleven-entry palette: three of the first, five
        /// of the second, two of the first, then one blank at entry 10.
        /// </summary>
        private static OutgoingLedSettings GetRandomSettings(PlatinumDeviceLedPreferences preferences)
        {
            OutgoingLedSettings settings = new OutgoingLedSettings();
            OutgoingLedPaletteColorSettings palette = new OutgoingLedPaletteColorSettings();
            RgbColor colorA = preferences.GetColor(0);
            RgbColor colorB = preferences.GetColor(1);
            for (int index = 0; index < 3; index++)
            {
                palette.Colors.Add(colorA);
            }

            for (int index = 0; index < 5; index++)
            {
                palette.Colors.Add(colorB);
            }

            for (int index = 0; index < 2; index++)
            {
                palette.Colors.Add(colorA);
            }

            palette.Colors.Add(new RgbColor());
            settings.PaletteSettings = palette;

            settings.IndexSettings = new OutgoingLedPaletteIndexSettings(0, HardwareLedHelper.GetMaxLedCount());

            OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
            modeSettings.EffectType = preferences.EffectType;
            // The speed-rate blend cycle spans entries 0 to 9, which covers every colored entry
            // and leaves the blank entry 10 out.
            modeSettings.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.BlendShiftUp,
                Rate = GetLFO(preferences.Speed),
                FirstIndex = 0,
                LastIndex = 9
            });
            // Entry 10 is named as RandomColorIndex0. The CopyAllDown cycle at fixed rate 5 spans
            // entries 5 to 10, covering the last three second-color entries, the two trailing
            // first-color entries and entry 10 itself.
            modeSettings.RandomColorIndex0 = 10;
            modeSettings.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.CopyAllDown,
                Rate = 5,
                FirstIndex = 5,
                LastIndex = 10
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
                    return 950;
                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 375;
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 200;
                default:
                    return 0;
            }
        }
    }
}
