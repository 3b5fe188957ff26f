/*
 * Builds OutgoingLedSettings from LED preferences. GetSettings sends the Alternating color mode to
 * GetFixedSettings and every other mode to GetRandomSettings. Each branch sizes its palette from
 * HardwareLedHelper.GetMaxLedCount and builds explicit index settings from a short list, kept as
 * it is or mirrored depending on Direction. Each branch then adds two cycles: the first runs at a
 * rate from GetLFO and the second at a fixed rate of 11.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.Led.Hardware.Effects
{
    internal static class ClockEffect
    {
        public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
        {
            if (preferences.ColorMode == PlatinumDeviceLedColorMode.Alternating)
            {
                return GetFixedSettings(preferences);
            }
            else
            {
                return GetRandomSettings(preferences);
            }
        }

        /// <summary>
        /// Puts the first preferred color in palette entry 0 and leaves every other entry blank.
        /// </summary>
        public static OutgoingLedSettings GetFixedSettings(PlatinumDeviceLedPreferences preferences)
        {
            OutgoingLedSettings settings = new OutgoingLedSettings();

            OutgoingLedPaletteColorSettings palette = new OutgoingLedPaletteColorSettings();
            RgbColor empty = new RgbColor();
            byte colorCount = HardwareLedHelper.GetMaxLedCount();
            // The loop runs up to colorCount inclusive, so the palette holds one more entry than
            // GetMaxLedCount returns.
            for (int index = 0; index <= colorCount; index++)
            {
                palette.Colors.Add(empty);
            }
            palette.Colors[0] = preferences.GetColor(0);
            settings.PaletteSettings = palette;

            settings.IndexSettings = GetIndexes(preferences.Direction, colorCount);

            OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
            modeSettings.EffectType = preferences.EffectType;
            // The CopyUp cycle runs at the speed rate and spans entries 0 to 10, starting at the
            // colored entry 0. The fixed-rate CopyAllDown cycle below spans entries 1 to 14.
            modeSettings.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.CopyUp,
                Rate = GetLFO(preferences.Speed),
                FirstIndex = 0,
                LastIndex = 10
            });
            modeSettings.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.CopyAllDown,
                Rate = 11,
                FirstIndex = 1,
                LastIndex = 14
            });
            settings.ModeSettings = modeSettings;

            return settings;
        }

        /// <summary>
        /// Starts from the palette indices 3 to 10. For any direction other than Forward, it first
        /// passes the list to Mirror together with the sum of its first and last values, 3 + 10 =
        /// 13. HardwareLedHelper.ExpandIndexes then turns the list into the final index settings.
        /// </summary>
        private static OutgoingLedPaletteIndexSettings GetIndexes(PlatinumDeviceLedEffectDirection effectDirection, int count)
        {
            byte[] config = new byte[] { 3, 4, 5, 6, 7, 8, 9, 10 };
            config = HardwareLedHelper.ExpandIndexes(effectDirection == PlatinumDeviceLedEffectDirection.Forward
                ? config
                : HardwareLedHelper.Mirror(config, (byte)(config[0] + config[config.Length - 1])));
            return new OutgoingLedPaletteIndexSettings(config);
        }

        /// <summary>
        /// Fills every palette entry with the first preferred color, marks entry 0 as
        /// RandomColorIndex0, and adds two cycles.
        /// </summary>
        public static OutgoingLedSettings GetRandomSettings(PlatinumDeviceLedPreferences preferences)
        {
            OutgoingLedSettings settings = new OutgoingLedSettings();

            OutgoingLedPaletteColorSettings palette = new OutgoingLedPaletteColorSettings();
            RgbColor color = preferences.GetColor(0);
            byte count = HardwareLedHelper.GetMaxLedCount();
            // As in GetFixedSettings, the inclusive bound gives a palette of GetMaxLedCount plus
            // one entries.
            for (int index = 0; index <= count; index++)
            {
                palette.Colors.Add(color);
            }
            settings.PaletteSettings = palette;

            settings.IndexSettings = GetRandomIndexes(preferences.Direction, count);

            OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
            modeSettings.EffectType = preferences.EffectType;
            modeSettings.RandomColorIndex0 = 0;
            // The speed-rate CopyUp cycle spans entries 1 to 11, one position higher than in
            // GetFixedSettings, just as the list in GetRandomIndexes starts one higher. The
            // CopyAllUp cycle below spans entries 0 to 1 at rate 11.
            modeSettings.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.CopyUp,
                Rate = GetLFO(preferences.Speed),
                FirstIndex = 1,
                LastIndex = 11
            });
            modeSettings.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.CopyAllUp,
                Rate = 11,
                FirstIndex = 0,
                LastIndex = 1
            });
            settings.ModeSettings = modeSettings;

            return settings;
        }

        /// <summary>
        /// Works like GetIndexes but starts from the list 4 to 11, so Mirror receives 4 + 11 = 15
        /// when Direction is not Forward.
        /// </summary>
        private static OutgoingLedPaletteIndexSettings GetRandomIndexes(PlatinumDeviceLedEffectDirection effectDirection, int count)
        {
            byte[] config = new byte[] { 4, 5, 6, 7, 8, 9, 10, 11 };
            config = HardwareLedHelper.ExpandIndexes(effectDirection == PlatinumDeviceLedEffectDirection.Forward
                ? config
                : HardwareLedHelper.Mirror(config, (byte)(config[0] + config[config.Length - 1])));
            return new OutgoingLedPaletteIndexSettings(config);
        }

        /// <summary>
        /// Maps the speed to the cycle rate, with larger values for slower speeds. Speeds not
        /// listed give 0, and these values differ from those in the other effects.
        /// </summary>
        private static ushort GetLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 2584;
                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 1355;
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 646;
                default:
                    return 0;
            }
        }
    }
}
