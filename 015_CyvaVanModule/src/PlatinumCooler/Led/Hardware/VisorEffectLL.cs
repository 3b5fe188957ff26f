/*
 * Builds LL visor settings. GetSettings sends the Alternating color mode to one builder and every
 * other mode to the random one. Both builders fill the palette with a default color, overwrite a
 * few slots with blends of the first two preference colors, attach a 48-entry index list and add
 * three cycles, the first timed by GetRandomLFO. Only the random builder sets random color
 * indexes.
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
    /// Visor settings for LL fans. It uses the same scheme as the HD model, scaled to a
    /// 52-entry palette with a ping-pong range of 1..50 and outer slots 0 and 51.
    /// </summary>
    internal static class VisorEffectLL
    {
        public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
        {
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

            // Slots must exist before the indexed writes, so all 52 are added first with the
            // default fill.
            for (int i = 0; i < 52; i++)
            {
                paletteSettings.Colors.Add(white);
            }

            // The blend weights mirror each other across the palette: 0.9 at slot 0 and 0.1 at
            // slot 51.
            paletteSettings.Colors[0] = HardwareLedHelper.Blend(color0, color1, 0.9);
            paletteSettings.Colors[51] = HardwareLedHelper.Blend(color0, color1, 0.1);

            settings.PaletteSettings = paletteSettings;

            // The 48 entries span 2 to 49, all inside the 1..50 ping-pong range, and the random
            // builder uses the same list.
            settings.IndexSettings = new OutgoingLedPaletteIndexSettings(new byte[] { 17, 14, 15, 16, 10, 11, 12, 13, 2, 3, 4, 5, 6, 7, 8, 9, 33, 32, 31, 30, 29, 28, 27, 26, 25, 24, 23, 22, 21, 20, 19, 18, 49, 48, 47, 46, 45, 44, 43, 42, 41, 40, 39, 38, 37, 36, 35, 34 });

            // Brightness is handed to the constructor, while the effect type is copied from the
            // preferences afterwards.
            OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);

            modeSettings.EffectType = preferences.EffectType;
            // The copy cycle over 0..1 runs at rate 100 here, against 84 in the HD builder. The
            // final copy cycle covers 50..51 at rate 1.
            modeSettings.Cycles.Add(new LedCycleSettings() { Mode = LedCycleMode.PingPongTwoColors, Rate = GetRandomLFO(preferences.Speed), FirstIndex = 1, LastIndex = 50 });
            modeSettings.Cycles.Add(new LedCycleSettings() { Mode = LedCycleMode.CopyAllUp, Rate = 100, FirstIndex = 0, LastIndex = 1 });
            modeSettings.Cycles.Add(new LedCycleSettings() { Mode = LedCycleMode.CopyAllDown, Rate = 1, FirstIndex = 50, LastIndex = 51 });

            settings.ModeSettings = modeSettings;

            return settings;
        }
        private static UInt16 GetLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 7855;

                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 5350;

                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 2600;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Shares the index list and the three cycles with the alternating builder. It differs only
        /// in its palette blends and its random color indexes.
        /// </summary>
        public static OutgoingLedSettings GetRandomSettings(PlatinumDeviceLedPreferences preferences)
        {
            OutgoingLedSettings settings = new OutgoingLedSettings();
            OutgoingLedPaletteColorSettings paletteSettings = new OutgoingLedPaletteColorSettings();
            RgbColor color0 = preferences.GetColor(0);
            RgbColor color1 = preferences.GetColor(1);

            RgbColor white = new RgbColor();

            for (int i = 0; i < 52; i++)
            {
                paletteSettings.Colors.Add(white);
            }

            // Slots 0 and 1 both receive the 0.75 blend through the chained assignment. Slot 50
            // gets the 0.25 blend, and slot 51 stays at the default fill.
            paletteSettings.Colors[0] = paletteSettings.Colors[1] = HardwareLedHelper.Blend(color0, color1, 0.75);
            paletteSettings.Colors[50] = HardwareLedHelper.Blend(color0, color1, 0.25);

            settings.PaletteSettings = paletteSettings;

            settings.IndexSettings = new OutgoingLedPaletteIndexSettings(new byte[] { 17, 14, 15, 16, 10, 11, 12, 13, 2, 3, 4, 5, 6, 7, 8, 9, 33, 32, 31, 30, 29, 28, 27, 26, 25, 24, 23, 22, 21, 20, 19, 18, 49, 48, 47, 46, 45, 44, 43, 42, 41, 40, 39, 38, 37, 36, 35, 34 });

            OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);

            modeSettings.EffectType = preferences.EffectType;
            modeSettings.Cycles.Add(new LedCycleSettings() { Mode = LedCycleMode.PingPongTwoColors, Rate = GetRandomLFO(preferences.Speed), FirstIndex = 1, LastIndex = 50 });
            // Random color index 0 names slot 0 and index 1 names slot 51, the two outer palette
            // slots.
            modeSettings.RandomColorIndex0 = 0;
            modeSettings.Cycles.Add(new LedCycleSettings() { Mode = LedCycleMode.CopyAllUp, Rate = 100, FirstIndex = 0, LastIndex = 1 });
            modeSettings.RandomColorIndex1 = 51;
            modeSettings.Cycles.Add(new LedCycleSettings() { Mode = LedCycleMode.CopyAllDown, Rate = 1, FirstIndex = 50, LastIndex = 51 });

            settings.ModeSettings = modeSettings;

            return settings;
        }


        /// <summary>
        /// Rate for the ping-pong cycle in both builders: Fast 7855, Medium 5350, Slow 2600, and 0
        /// for any other speed. For example, Slow yields 2600 as the Rate of the first cycle.
        /// </summary>
        private static UInt16 GetRandomLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 7855;

                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 5350;

                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 2600;

                default:
                    return 0;
            }
        }
    }
}
