/*
 * Builds the hardware LED settings for a color-shift effect from the user's LED preferences.
 * GetSettings picks one of two builders by color mode. Each builder fills a palette, sets the
 * palette index settings from the fan type's maximum LED count, and adds brightness, effect type
 * and one or two animation cycles whose main rate comes from GetLFO. Every call returns a newly
 * built OutgoingLedSettings, and the class keeps no state between calls.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using CyvaVan.Module.PlatinumDevices.Common.Enums;


namespace CyvaVan.Module.PlatinumCooler.Led.Hardware
{
    internal static class ColorShiftEffect
    {
        public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
        {
            // Any color mode other than Alternating takes the two-color random path.
            if (preferences.ColorMode == PlatinumDeviceLedColorMode.Alternating)
            {
                return GetAlternatingSettings(preferences);
            }

            return GetRandomSettings(preferences);
        }

        private static OutgoingLedSettings GetAlternatingSettings(PlatinumDeviceLedPreferences preferences)
        {
            OutgoingLedSettings settings = new OutgoingLedSettings();
            OutgoingLedPaletteColorSettings paletteSettings = new OutgoingLedPaletteColorSettings();

            byte count = (byte)preferences.Colors.Length;

            // Each preference color adds five palette slots, so three colors give 15 slots
            // (0..14), and the cycle below spans all of them. The last color wraps around to blend
            // toward color 0, and with a single color it blends with itself.
            for (int index = 0; index < count; ++index)
            {
                RgbColor fromColor = preferences.GetColor(index);
                RgbColor toColor =
                    preferences.GetColor((index == (count - 1)) ? 0 : (index + 1));

                // Add four full colors then a blend.
                paletteSettings.Colors.Add(fromColor);
                paletteSettings.Colors.Add(fromColor);
                paletteSettings.Colors.Add(fromColor);
                paletteSettings.Colors.Add(fromColor);
                paletteSettings.Colors.Add(HardwareLedHelper.Blend(fromColor, toColor, 0.5));
            }

            settings.PaletteSettings = paletteSettings;

            count = (byte)(count * 5);

            settings.IndexSettings = new OutgoingLedPaletteIndexSettings(0, HardwareLedHelper.GetMaxLedCount(preferences.FanType));

            OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
            modeSettings.EffectType = preferences.EffectType;
            // One down-shifting blend cycle covers every palette slot, from 0 to the last one
            // added above.
            modeSettings.Cycles.Add(new LedCycleSettings
            {
                Mode = LedCycleMode.BlendShiftDown,
                Rate = GetLFO(preferences.Speed),
                FirstIndex = 0,
                LastIndex = (byte)(paletteSettings.Colors.Count - 1)
            });

            settings.ModeSettings = modeSettings;

            return settings;
        }

        private static OutgoingLedSettings GetRandomSettings(PlatinumDeviceLedPreferences preferences)
        {
            OutgoingLedSettings settings = new OutgoingLedSettings();
            OutgoingLedPaletteColorSettings paletteSettings = new OutgoingLedPaletteColorSettings();

            RgbColor preferenceColor = preferences.GetColor(0);
            RgbColor randomColor = preferences.GetColor(1);

            // The palette has 11 slots: 0..2 hold the first preference color, 3..7 the second,
            // 8..9 the first again, and slot 10 holds a default RgbColor.
            for (int index = 0; index < 3; ++index)
            {
                paletteSettings.Colors.Add(preferenceColor);
            }

            for (int index = 0; index < 5; ++index)
            {
                paletteSettings.Colors.Add(randomColor);
            }

            for (int index = 0; index < 2; ++index)
            {
                paletteSettings.Colors.Add(preferenceColor);
            }

            paletteSettings.Colors.Add(new RgbColor());

            settings.PaletteSettings = paletteSettings;

            settings.IndexSettings = new OutgoingLedPaletteIndexSettings(0, HardwareLedHelper.GetMaxLedCount(preferences.FanType));

            OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
            modeSettings.EffectType = preferences.EffectType;
            // This cycle stops at slot 9, so slot 10 stays out of the blend shift.
            modeSettings.Cycles.Add(new LedCycleSettings
            {
                Mode = LedCycleMode.BlendShiftUp,
                Rate = GetLFO(preferences.Speed),
                FirstIndex = 0,
                LastIndex = 9
            });

            // Slot 10, the one left outside the first cycle, is named as RandomColorIndex0. The
            // second cycle copies over slots 5..10 at a fixed rate of 5, whatever the chosen
            // speed.
            modeSettings.RandomColorIndex0 = 10;
            modeSettings.Cycles.Add(new LedCycleSettings
            {
                Mode = LedCycleMode.CopyAllDown,
                Rate = 5,
                FirstIndex = 5,
                LastIndex = 10,
            });

            settings.ModeSettings = modeSettings;

            return settings;
        }

        /// <summary>
        /// Maps the speed to the rate of the main cycle; any value other than Slow, Medium or Fast
        /// yields 0.
        /// </summary>
        private static ushort GetLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 200;

                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 375;

                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 950;

                default:
                    return 0;
            }
        }
    }
}
