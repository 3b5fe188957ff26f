using System.Linq;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumCooler.Led.Hardware
{
    /// <summary>
    /// A lit arc of a quarter of the LEDs, with blended ends, running round over the second colour.
    /// Each LED reads its own palette slot and the whole palette is shifted, so the arc travels;
    /// the other direction mirrors the LED map. In random mode the arc takes a new colour on each
    /// round.
    /// </summary>
    internal static class ArcEffect
    {
        public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
        {
            OutgoingLedSettings outgoingLedSettings = new OutgoingLedSettings();
            byte maxLedCount = HardwareLedHelper.GetMaxLedCount(preferences.FanType);
            int arcLength = System.Math.Max(3, maxLedCount / 4);
            RgbColor foreground = preferences.GetColor(0);
            RgbColor background = preferences.ColorMode == PlatinumDeviceLedColorMode.Random ? default(RgbColor) : preferences.GetColor(1);

            OutgoingLedPaletteColorSettings paletteColorSettings = new OutgoingLedPaletteColorSettings();
            for (int i = 0; i < maxLedCount; i++)
            {
                if (i == 0 || i == arcLength - 1)
                    paletteColorSettings.Colors.Add(HardwareLedHelper.Blend(foreground, background, 0.5));
                else if (i < arcLength)
                    paletteColorSettings.Colors.Add(foreground);
                else
                    paletteColorSettings.Colors.Add(background);
            }
            outgoingLedSettings.PaletteSettings = paletteColorSettings;

            byte[] indexes = Enumerable.Range(0, maxLedCount).Select(i => (byte)i).ToArray();
            outgoingLedSettings.IndexSettings = new OutgoingLedPaletteIndexSettings(
                preferences.Direction == PlatinumDeviceLedEffectDirection.Forward ? indexes : HardwareLedHelper.Mirror(indexes));

            OutgoingLedModeSettings mode = new OutgoingLedModeSettings(preferences.Brightness)
            {
                EffectType = preferences.EffectType
            };
            mode.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.ShiftUp,
                Rate = GetLFO(preferences.Speed),
                FirstIndex = 0,
                LastIndex = (byte)(maxLedCount - 1)
            });
            if (preferences.ColorMode == PlatinumDeviceLedColorMode.Random)
            {
                // The slot in the middle of the arc takes the random colour.
                mode.RandomColorIndex0 = (byte)(arcLength / 2);
            }
            outgoingLedSettings.ModeSettings = mode;
            return outgoingLedSettings;
        }

        private static ushort GetLFO(PlatinumDeviceLedEffectSpeed speed)
        {
            switch (speed)
            {
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 128;
                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 64;
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 32;
                default:
                    return 0;
            }
        }
    }
}
