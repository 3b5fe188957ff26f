using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumCooler.Led.Hardware
{
    /// <summary>
    /// All LEDs beat together: two pulses of the colour followed by a longer dark pause. Every LED
    /// reads palette slot 0 and the palette is blended round through it. In alternating mode the
    /// beats take the user's colours in turn; in random mode slot 1 takes a new colour each beat.
    /// </summary>
    internal static class HeartbeatEffect
    {
        public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
        {
            OutgoingLedSettings outgoingLedSettings = new OutgoingLedSettings();
            OutgoingLedPaletteColorSettings paletteColorSettings = new OutgoingLedPaletteColorSettings();
            RgbColor transparent = default(RgbColor);
            bool random = preferences.ColorMode == PlatinumDeviceLedColorMode.Random;
            int colorsCount = random || preferences.Colors == null || preferences.Colors.Length == 0 ? 1 : preferences.Colors.Length;

            // Per colour: dark, beat, dark, beat, then four dark slots of pause.
            for (int i = 0; i < colorsCount; i++)
            {
                RgbColor color = preferences.GetColor(i);
                paletteColorSettings.Colors.Add(transparent);
                paletteColorSettings.Colors.Add(color);
                paletteColorSettings.Colors.Add(transparent);
                paletteColorSettings.Colors.Add(color);
                for (int j = 0; j < 4; j++)
                    paletteColorSettings.Colors.Add(transparent);
            }
            outgoingLedSettings.PaletteSettings = paletteColorSettings;
            outgoingLedSettings.IndexSettings = new OutgoingLedPaletteIndexSettings((byte)0, HardwareLedHelper.GetMaxLedCount(preferences.FanType));

            OutgoingLedModeSettings mode = new OutgoingLedModeSettings(preferences.Brightness)
            {
                EffectType = preferences.EffectType
            };
            mode.Cycles.Add(new LedCycleSettings()
            {
                Mode = LedCycleMode.BlendShiftUp,
                Rate = GetLFO(preferences.Speed),
                FirstIndex = 0,
                LastIndex = (byte)(paletteColorSettings.Colors.Count - 1)
            });
            if (random)
            {
                mode.RandomColorIndex0 = 1;
                mode.RandomColorIndex1 = 3;
            }
            outgoingLedSettings.ModeSettings = mode;
            return outgoingLedSettings;
        }

        private static ushort GetLFO(PlatinumDeviceLedEffectSpeed speed)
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
    }
}
