/*
 * Builds visor LED settings in one of two layouts, alternating or random, chosen by the preference
 * color mode. Both layouts start from a 19-entry palette of default colors, fill only entries near
 * its ends with blends of the first two preference colors, and use the same 16 per-LED palette
 * indexes. Both add three cycles in the same order: a ping-pong blend over entries 1 to 17 whose
 * rate follows the speed setting, then copy steps over entries 0 to 1 and 17 to 18. The layouts
 * differ in their blend weights and in which entries get them, and only the random layout sets the
 * two random color indexes.
 */
using System;
using System.Collections.Generic;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using SettingsLocal = CyvaVan.Module.PlatinumDevices.Common.Settings;

namespace CyvaVan.Module.PlatinumCooler.Led.Hardware
{
    using PlatinumDevices = CyvaVan.Common.DevicesDefinitions.PlatinumDevices;

    /// <summary>
    /// Implements platinum coolers led settings specific to visor effect none.
    /// </summary>
    static class VisorEffectNone
    {
        #region Public Members

        /// <summary>
        /// Gets settings according to specified preferences.
        /// If preferences mode is for alternation colora, alternation settings will be generated,
        /// default random settings will be generated otherwise.
        /// </summary>
        /// <param name="preferences">Cooler's LED preferences.</param>
        /// <returns>Settings created according to specified preferences.</returns>
        public static SettingsLocal.OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
        {
            // Only Alternating takes the alternating path; every other colour mode, Random
            // included, falls through to the random settings.
            if (preferences.ColorMode == PlatinumDevices.PlatinumDeviceLedColorMode.Alternating)
            {
                return GetAlternatingSettings(preferences);
            }
            return GetRandomSettings(preferences);
        }

        /// <summary>
        /// Gets settings for alternating mode according to the specified user preferences.
        /// </summary>
        /// <param name="preferences">User preferences for VisorEffectNone LED effect.</param>
        /// <returns>Settings computed for the alternating mode based on user preferences.</returns>
        public static SettingsLocal.OutgoingLedSettings GetAlternatingSettings(PlatinumDeviceLedPreferences preferences)
        {
            SettingsLocal.OutgoingLedSettings settings = new SettingsLocal.OutgoingLedSettings();

            #region Palette

            SettingsLocal.OutgoingLedPaletteColorSettings paletteSettings = new SettingsLocal.OutgoingLedPaletteColorSettings();

            RgbColor color1 = preferences.GetColor(0);
            RgbColor color2 = preferences.GetColor(1);
            RgbColor black = new RgbColor();

            // The palette is filled with nineteen default entries first so that the fixed slots 0
            // and 18 can then be assigned by index; entries 1 to 17 keep the default color.
            for (int i = 0; i < 19; i++)
            {
                paletteSettings.Colors.Add(black);
            }

            // The weights 0.95 and 0.05 are mirror images, so the two ends of the palette hold
            // opposite mixes of the two preference colors.
            paletteSettings.Colors[0] = HardwareLedHelper.Blend(color1, color2, 0.95);
            paletteSettings.Colors[18] = HardwareLedHelper.Blend(color1, color2, 0.05);

            settings.PaletteSettings = paletteSettings;

            #endregion

            #region Indexes

            SettingsLocal.OutgoingLedPaletteIndexSettings indexSettings = new SettingsLocal.OutgoingLedPaletteIndexSettings();

            // The array holds one palette entry per LED, 16 LEDs in all, and entry 13 appears
            // twice. Every value lies between 2 and 16, so no LED reads entries 0, 1, 17 or 18
            // directly; those entries are reached only through the cycle ranges.
            byte[] indexes = { 16, 13, 14, 15, 10, 11, 12, 13, 2, 3, 4, 5, 6, 7, 8, 9 };
            indexSettings.Indexes.AddRange(indexes);

            settings.IndexSettings = indexSettings;

            #endregion

            #region Mode Settings

            SettingsLocal.OutgoingLedModeSettings modeSettings = new SettingsLocal.OutgoingLedModeSettings(preferences.Brightness);

            // The effect type is copied from the preferences, since this method receives no effect
            // type argument.
            modeSettings.EffectType = preferences.EffectType;

            // The blend cycle's rate comes from GetRandomLFO, for example 3200 for Medium. An
            // unmapped speed gives a rate of 0, which is stored unchanged.
            modeSettings.Cycles.Add(new SettingsLocal.Entity.LedCycleSettings
            {
                Mode = LedCycleMode.BlendPingPongTwoColors,
                Rate = GetRandomLFO(preferences.Speed),
                FirstIndex = 1,
                LastIndex = 17
            });
            // Unlike the blend cycle, both copy cycles use fixed rates, 17 and 1, whatever the
            // speed setting.
            modeSettings.Cycles.Add(new SettingsLocal.Entity.LedCycleSettings
            {
                Mode = LedCycleMode.CopyAllUp,
                Rate = 17,
                FirstIndex = 0,
                LastIndex = 1
            });
            modeSettings.Cycles.Add(new SettingsLocal.Entity.LedCycleSettings
            {
                Mode = LedCycleMode.CopyAllDown,
                Rate = 1,
                FirstIndex = 17,
                LastIndex = 18
            });

            // RandomColorIndex0 and RandomColorIndex1 are not assigned in this layout, so they
            // keep the values OutgoingLedModeSettings starts with.
            settings.ModeSettings = modeSettings;

            #endregion

            return settings;
        }

        /// <summary>
        /// Returns LFO value for specified LED preferences speed.
        /// </summary>
        /// <param name="speed">LED preferences speed.</param>
        /// <returns>LFO value for specified LED preferences speed.</returns>
        private static UInt16 GetLFO(PlatinumDevices.PlatinumDeviceLedEffectSpeed speed)
        {
            // Maps Slow, Medium and Fast to 4896, 3200 and 1680, the same values as GetRandomLFO;
            // any other speed returns 0.
            switch (speed)
            {
                case PlatinumDevices.PlatinumDeviceLedEffectSpeed.Slow:
                    return 4896;
                case PlatinumDevices.PlatinumDeviceLedEffectSpeed.Medium:
                    return 3200;
                case PlatinumDevices.PlatinumDeviceLedEffectSpeed.Fast:
                    return 1680;
            }

            return 0;
        }

        /// <summary>
        /// Gets random led settings with set brightness.
        /// </summary>
        /// <param name="preferences">Cooler's LED preferences.</param>
        /// <returns>Random led settings with set brightness.</returns>
        public static SettingsLocal.OutgoingLedSettings GetRandomSettings(PlatinumDeviceLedPreferences preferences)
        {
            SettingsLocal.OutgoingLedSettings settings = new SettingsLocal.OutgoingLedSettings();
            
            #region Palette

            SettingsLocal.OutgoingLedPaletteColorSettings paletteSettings = new SettingsLocal.OutgoingLedPaletteColorSettings();

            RgbColor color1 = preferences.GetColor(0);
            RgbColor color2 = preferences.GetColor(1);
            RgbColor black = new RgbColor();

            for (int i = 0; i < 19; i++)
            {
                paletteSettings.Colors.Add(black);
            }

            // Entries 0 and 1 share the 0.75 blend and entry 17 takes 0.25. Unlike the alternating
            // layout, entry 1 is colored here and entry 18 stays default.
            paletteSettings.Colors[0] = paletteSettings.Colors[1] = HardwareLedHelper.Blend(color1, color2, 0.75);
            paletteSettings.Colors[17] = HardwareLedHelper.Blend(color1, color2, 0.25);

            settings.PaletteSettings = paletteSettings;

            #endregion

            #region Indexes
            
            SettingsLocal.OutgoingLedPaletteIndexSettings indexSettings = new SettingsLocal.OutgoingLedPaletteIndexSettings();

            byte[] indexes = { 16, 13, 14, 15, 10, 11, 12, 13, 2, 3, 4, 5, 6, 7, 8, 9 };
            indexSettings.Indexes.AddRange(indexes);
            
            settings.IndexSettings = indexSettings;
            
            #endregion

            #region Mode Settings

            SettingsLocal.OutgoingLedModeSettings modeSettings = new SettingsLocal.OutgoingLedModeSettings(preferences.Brightness);
            
            modeSettings.EffectType = preferences.EffectType;

            modeSettings.Cycles.Add(new SettingsLocal.Entity.LedCycleSettings
            {
                Mode = LedCycleMode.BlendPingPongTwoColors,
                Rate = GetRandomLFO(preferences.Speed),
                FirstIndex = 1,
                LastIndex = 17
            });

            // The random color indexes mark entries 0 and 18.
            // HardwareLedSettingsFactory.DisableTail reads both fields and, for any value up to
            // 79, keeps its padding entry after that index.
            modeSettings.RandomColorIndex0 = 0;

            modeSettings.Cycles.Add(new SettingsLocal.Entity.LedCycleSettings
            {
                Mode = LedCycleMode.CopyAllUp,
                Rate = 17,
                FirstIndex = 0,
                LastIndex = 1
            });

            modeSettings.RandomColorIndex1 = 18;

            modeSettings.Cycles.Add(new SettingsLocal.Entity.LedCycleSettings
            {
                Mode = LedCycleMode.CopyAllDown,
                Rate = 1,
                FirstIndex = 17,
                LastIndex = 18
            });

            settings.ModeSettings = modeSettings;

            #endregion

            return settings;
        }

        /// <summary>
        /// Returns LFO value for specified LED preferences speed.
        /// </summary>
        /// <param name="speed">LED preferences speed.</param>
        /// <returns>LFO value for specified LED preferences speed.</returns>
        private static UInt16 GetRandomLFO(PlatinumDevices.PlatinumDeviceLedEffectSpeed speed)
        {
            // Slow gives the largest value and Fast the smallest. Any speed outside these three
            // falls through and returns 0.
            switch (speed)
            {
                case PlatinumDevices.PlatinumDeviceLedEffectSpeed.Slow:
                    return 4896;
                case PlatinumDevices.PlatinumDeviceLedEffectSpeed.Medium:
                    return 3200;
                case PlatinumDevices.PlatinumDeviceLedEffectSpeed.Fast:
                    return 1680;
            }

            return 0;
        }
        #endregion
    }
}
