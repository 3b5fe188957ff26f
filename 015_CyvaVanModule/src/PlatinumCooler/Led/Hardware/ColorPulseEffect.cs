/*
 * Builds the LED settings for a colour-pulse effect on Platinum cooler fans. It chooses between an
 * alternating builder and a random builder from the colour mode. Both builders map LEDs to the
 * palette through index settings built from 0 and HardwareLedHelper.GetMaxLedCount rather than
 * through a table. They differ in palette shape and cycles: the alternating palette grows with the
 * number of user colours, while the random one is a fixed five-slot palette. Each builder has its
 * own speed-to-rate method, and all methods are static and stateless.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumCooler.Led.Hardware
{
    internal static class ColorPulseEffect
    {
        public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
        {
            // The Alternating colour mode alternates through the user's colours; all other modes use the
            // single random-colour layout.
            if (preferences.ColorMode == PlatinumDeviceLedColorMode.Alternating)
                return GetAlternatingSettings(preferences);
            return GetRandomSettings(preferences);
        }

        /// <summary>
        /// Pairs each user colour with a default colour and runs one BlendShiftUp cycle over the
        /// whole palette.
        /// </summary>
        private static OutgoingLedSettings GetAlternatingSettings(PlatinumDeviceLedPreferences preferences)
        {
            OutgoingLedSettings outgoingLedSettings = new OutgoingLedSettings();
            // The byte cast wraps, so more than 255 colours would be counted modulo 256.
            byte colorCount = (byte)preferences.Colors.Length;
            OutgoingLedPaletteColorSettings paletteColorSettings = new OutgoingLedPaletteColorSettings();
            // Walks the colours from last to first. Three colours c0, c1, c2 give the palette [c2,
            // default, c1, default, c0, default].
            for (int index = colorCount - 1; index >= 0; --index)
            {
                paletteColorSettings.Colors.Add(preferences.GetColor(index));
                paletteColorSettings.Colors.Add(new RgbColor());
            }
            outgoingLedSettings.PaletteSettings = paletteColorSettings;
            // Two slots per colour, so three colours give 6 and a cycle range of 0 to 5. With no
            // colours the palette is empty and LastIndex wraps to 255.
            int paletteLength = colorCount * 2;
            outgoingLedSettings.IndexSettings = new OutgoingLedPaletteIndexSettings((byte)0, HardwareLedHelper.GetMaxLedCount(preferences.FanType));
            OutgoingLedModeSettings mode = new OutgoingLedModeSettings(preferences.Brightness)
            {
                EffectType = preferences.EffectType
            };
            mode.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.BlendShiftUp,
                Rate = GetLFO1(preferences.Speed),
                FirstIndex = 0,
                LastIndex = (byte)(paletteLength - 1)
            });
            outgoingLedSettings.ModeSettings = mode;
            return outgoingLedSettings;
        }

        /// <summary>
        /// Uses a fixed five-slot palette: default, default, colour, colour, default. The first
        /// user colour sits at slots 2 and 3.
        /// </summary>
        private static OutgoingLedSettings GetRandomSettings(PlatinumDeviceLedPreferences preferences)
        {
            OutgoingLedSettings outgoingLedSettings = new OutgoingLedSettings();
            OutgoingLedPaletteColorSettings paletteColorSettings = new OutgoingLedPaletteColorSettings();
            RgbColor color = preferences.GetColor(0);
            RgbColor transparent = default(RgbColor);
            paletteColorSettings.Colors.Add(transparent);
            paletteColorSettings.Colors.Add(transparent);
            paletteColorSettings.Colors.Add(color);
            paletteColorSettings.Colors.Add(color);
            paletteColorSettings.Colors.Add(transparent);
            outgoingLedSettings.PaletteSettings = paletteColorSettings;
            outgoingLedSettings.IndexSettings = new OutgoingLedPaletteIndexSettings((byte)0, HardwareLedHelper.GetMaxLedCount(preferences.FanType));
            OutgoingLedModeSettings mode = new OutgoingLedModeSettings(preferences.Brightness)
            {
                EffectType = preferences.EffectType
            };
            // Covers slots 0 to 3 and leaves slot 4 out of the blend.
            mode.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.BlendShiftUp,
                Rate = GetLFO2(preferences.Speed),
                FirstIndex = 0,
                LastIndex = 3
            });
            // Slot 4 is the trailing default entry; it lies inside the next cycle's 2 to 4 range.
            mode.RandomColorIndex0 = 4;
            // Overlaps the blend cycle on slots 2 and 3, and adds slot 4, at a fixed rate of 4.
            mode.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.CopyAllDown,
                Rate = 4,
                FirstIndex = 2,
                LastIndex = 4
            });
            outgoingLedSettings.ModeSettings = mode;
            return outgoingLedSettings;
        }

        /// <summary>
        /// Rates for the alternating path, with Slow highest; unlisted speeds return 0.
        /// </summary>
        private static ushort GetLFO1(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 186;
                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 104;
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 73;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Rates for the random path, larger than GetLFO1's for each named speed; unlisted speeds
        /// return 0.
        /// </summary>
        private static ushort GetLFO2(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 457;
                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 211;
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 149;
                default:
                    return 0;
            }
        }
    }
}
