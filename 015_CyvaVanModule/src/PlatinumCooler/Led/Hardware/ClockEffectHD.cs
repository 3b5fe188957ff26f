/*
 * Turns a fan's LED preferences into one OutgoingLedSettings for a clock-style effect: a palette,
 * a table mapping 40 LEDs to palette slots, and a mode with two cycles. GetSettings picks a
 * builder by colour mode. Both builders fill a 49-entry palette and pick an index table, mirrored
 * unless the direction is Forward. Each then adds a speed-driven BlendCopyUp cycle and a second
 * cycle at a fixed rate of 48.
 */
using System;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;

namespace CyvaVan.Module.PlatinumCooler.Led.Hardware
{
    internal static class ClockEffectHD
    {
        /// <summary>
        /// Alternating builds the single-colour effect, and every other colour mode falls through to
        /// the random variant.
        /// </summary>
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

        public static OutgoingLedSettings GetFixedSettings(PlatinumDeviceLedPreferences preferences)
        {
            var outSettings = new OutgoingLedSettings();  

            var paletteColorSettings = new OutgoingLedPaletteColorSettings();
            var color = new RgbColor();            

            var count = (byte)48;
            // The loop runs while currentColor <= 48, so it adds 49 entries (slots 0 to 48), one
            // more than count.
            for (var currentColor = 0; currentColor <= count; currentColor++)
            {
                paletteColorSettings.Colors.Add(color);
            }

            // Only slot 0 carries the user's first colour; slots 1 to 48 keep the new RgbColor
            // added above.
            paletteColorSettings.Colors[0] = preferences.GetColor(0);
            outSettings.PaletteSettings = paletteColorSettings; 

            
            outSettings.IndexSettings = GetIndexes(preferences.FanType, preferences.Direction, count);
            var modeSettings = new OutgoingLedModeSettings(preferences.Brightness);            

            modeSettings.EffectType = preferences.EffectType;
            // This speed-driven cycle spans slots 0 to 47 (count-1), and the fixed-rate cycle
            // below spans slots 1 to 48, so between them every palette slot is covered.
            modeSettings.Cycles.Add(new LedCycleSettings
            {
                Mode = LedCycleMode.BlendCopyUp,
                Rate = GetLFO(preferences.Speed),
                FirstIndex = 0,
                LastIndex = (byte)(count-1),
                
            });
            modeSettings.Cycles.Add(new LedCycleSettings
            {
                Mode = LedCycleMode.CopyAllDown,
                Rate = 48,
                FirstIndex = 1,
                LastIndex = count
            });
            outSettings.ModeSettings = modeSettings;
            return outSettings;
        }

        private static OutgoingLedPaletteIndexSettings GetIndexes(PlatinumCoolerFanType fanType, PlatinumDeviceLedEffectDirection effectDirection, int count)
        {
           // Forty entries, each a palette slot from 0 to 47, one per LED in order.
           byte[] indexes = {
                 15, 12, 13, 14,
                 5, 6, 7, 8, 9, 10, 11,
                 0, 1, 2, 3, 4,
                 31, 30, 29, 28, 27, 26, 25, 24, 23, 22, 21,
                 20, 47, 46, 45, 44, 43, 42, 41, 40, 39, 38, 37, 36 
           };

            // Forward uses the table as written; any other direction uses
            // HardwareLedHelper.Mirror with count-1 (47) as the bound.
            return new OutgoingLedPaletteIndexSettings(effectDirection == PlatinumDeviceLedEffectDirection.Forward ? indexes : HardwareLedHelper.Mirror(indexes, (byte)(count-1)));
                                     
        }

        /// <summary>
        /// Each step halves the rate: Slow 7800, Medium 3900, Fast 1950.
        /// </summary>
        private static UInt16 GetLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 7800;
                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 3900;
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 1950;
            }
            // Any speed other than the three listed reaches this and gives a rate of 0.
            return 0;
        }

        public static OutgoingLedSettings GetRandomSettings(PlatinumDeviceLedPreferences preferences)
        {
            var outSettings = new OutgoingLedSettings();

            var paletteColorSettings = new OutgoingLedPaletteColorSettings();
            // Every palette slot gets this same first colour, unlike the fixed variant where only
            // slot 0 does.
            var color = preferences.GetColor(0);

            var count = (byte)48;
            for (var currentColor = 0; currentColor <= count; currentColor++)
            {
                paletteColorSettings.Colors.Add(color);
            }
            outSettings.PaletteSettings = paletteColorSettings;
            outSettings.IndexSettings = GetRandomIndexes(preferences.FanType, preferences.Direction, count);
            var modeSettings = new OutgoingLedModeSettings(preferences.Brightness); 
            modeSettings.EffectType = preferences.EffectType;
            // Set explicitly here; GetFixedSettings never assigns it.
            modeSettings.RandomColorIndex0 = 0;

            // The ranges are reversed from the fixed variant: the speed-driven cycle spans slots 1
            // to 48, and the fixed-rate cycle covers only slots 0 to 1.
            modeSettings.Cycles.Add(new LedCycleSettings
            {
                Mode = LedCycleMode.BlendCopyUp,
                Rate = GetRandomLFO(preferences.Speed),
                FirstIndex = 1,
                LastIndex = count,
            });
            modeSettings.Cycles.Add(new LedCycleSettings
            {
                Mode = LedCycleMode.CopyAllUp,
                Rate = 48,
                FirstIndex = 0,
                LastIndex = 1,
            });
            outSettings.ModeSettings = modeSettings;
            return outSettings;
        }

        private static OutgoingLedPaletteIndexSettings GetRandomIndexes(PlatinumCoolerFanType fanType, PlatinumDeviceLedEffectDirection effectDirection, int count)
        {
            // Each entry is the matching GetIndexes entry plus one (15 becomes 16, 47 becomes 48),
            // so the LEDs address slots 1 to 48 and never slot 0.
            byte[] indexes = { 
                16, 13, 14, 15, 
                6, 7, 8, 9, 10, 11, 12, 
                1, 2, 3, 4, 5, 
                32, 31, 30, 29, 28, 27, 26, 25, 24, 23, 22, 21, 
                48, 47, 46, 45, 44, 43, 42, 41, 40, 39, 38, 37 
            };

            // The mirror bound here is count+1 (49), whereas GetIndexes passes count-1 (47).
            return new OutgoingLedPaletteIndexSettings(effectDirection == PlatinumDeviceLedEffectDirection.Forward ? indexes : HardwareLedHelper.Mirror(indexes, (byte)(count+1)));
        }

        /// <summary>
        /// Gives the same three rates as GetLFO, and 0 for any unlisted speed.
        /// </summary>
        private static UInt16 GetRandomLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 7800;
                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 3900;
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 1950;
            }
            return 0;
        }
    }
}
