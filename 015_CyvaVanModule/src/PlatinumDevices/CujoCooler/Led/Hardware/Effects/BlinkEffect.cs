/*
 * Turns LED preferences into one OutgoingLedSettings made of a color palette, palette index
 * settings and mode settings. GetSettings sends the Alternating color mode to
 * GetAlternatingSettings and every other mode to GetRandomSettings. Both branches build new
 * objects on each call, keep no state, and take their first cycle's rate from GetLFO.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.Led.Hardware.Effects
{
    internal static class BlinkEffect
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
        /// Builds four palette entries for each preferred color, walking from the last color to the
        /// first. It then adds one ShiftUp cycle that spans the whole palette.
        /// </summary>
        private static OutgoingLedSettings GetAlternatingSettings(PlatinumDeviceLedPreferences preferences)
        {
            OutgoingLedSettings settings = new OutgoingLedSettings();
            byte count = (byte)preferences.Colors.Length;

            OutgoingLedPaletteColorSettings palette = new OutgoingLedPaletteColorSettings();
            RgbColor foregroundColor;
            // Each color becomes blank, color, color, blank. With three colors the palette holds
            // 12 entries, and the last color's group comes first.
            for (int index = count - 1; index >= 0; index--)
            {
                foregroundColor = preferences.GetColor(index);
                palette.Colors.Add(new RgbColor());
                palette.Colors.Add(foregroundColor);
                palette.Colors.Add(foregroundColor);
                palette.Colors.Add(new RgbColor());
            }
            settings.PaletteSettings = palette;

            // count now equals the palette length, so the cycle's LastIndex is the last palette
            // entry: three colors give 12 entries and LastIndex 11.
            count *= 4;
            settings.IndexSettings = new OutgoingLedPaletteIndexSettings(0, HardwareLedHelper.GetMaxLedCount());

            OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
            modeSettings.EffectType = preferences.EffectType;
            modeSettings.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.ShiftUp,
                Rate = GetLFO(preferences.Speed),
                FirstIndex = 0,
                LastIndex = (byte)(count - 1)
            });
            settings.ModeSettings = modeSettings;

            return settings;
        }

        /// <summary>
        /// Uses only the first preferred color, placed in a fixed ten-entry palette, and adds two
        /// cycles.
        /// </summary>
        private static OutgoingLedSettings GetRandomSettings(PlatinumDeviceLedPreferences preferences)
        {
            // Generate the palette
            OutgoingLedSettings settings = new OutgoingLedSettings();
            OutgoingLedPaletteColorSettings palette = new OutgoingLedPaletteColorSettings();
            RgbColor empty = new RgbColor();
            // Entries 0 through 9 start blank. Only entries 1 and 2 are replaced below, so entry 0
            // and entries 3 to 9 stay blank.
            for (int index = 0; index <= 9; index++)
            {
                palette.Colors.Add(empty);
            }
            // Index 1 and 2 should contain the color for the effect
            palette.Colors[1] = palette.Colors[2] = preferences.GetColor(0);
            settings.PaletteSettings = palette;

            // Generate the indices
            settings.IndexSettings = new OutgoingLedPaletteIndexSettings(3, HardwareLedHelper.GetMaxLedCount());

            // Generate the mode
            OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
            modeSettings.EffectType = preferences.EffectType;
            // The ShiftUp cycle runs at the speed-dependent rate and covers entries 1 to 8. That
            // range includes both colored entries but not entry 0 or entry 9.
            modeSettings.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.ShiftUp,
                Rate = GetLFO(preferences.Speed),
                FirstIndex = 1,
                LastIndex = 8
            });
            // Entry 0 is named as RandomColorIndex0. The CopyAllUp cycle below runs at a fixed
            // rate of 4 and spans 0 to 2, which covers entry 0 and both colored entries.
            modeSettings.RandomColorIndex0 = 0;
            modeSettings.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.CopyAllUp,
                Rate = 4,
                FirstIndex = 0,
                LastIndex = 2
            });
            settings.ModeSettings = modeSettings;
            return settings;
        }

        /// <summary>
        /// Maps the speed to the cycle rate, with larger values for slower speeds. Any speed other
        /// than Slow, Medium and Fast gives 0.
        /// </summary>
        private static ushort GetLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 1104;
                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 563;
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 368;
                default:
                    return 0;
            }
        }
    }
}
