/*
 * Builds the spiral rainbow settings from a fixed 12-colour palette, an index pattern from
 * HardwareLedHelper.ExpandIndexes, and one cycle that blends across the whole palette. The cycle
 * runs in the preference direction at a speed-dependent rate. Preference colours are not read;
 * only brightness, effect type, direction and speed are used.
 */
using System;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.Led.Hardware.Effects
{
  internal static class SpiralRainbowEffect
  {
    public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
    {
      OutgoingLedSettings result = new OutgoingLedSettings();

      OutgoingLedPaletteColorSettings palette = new OutgoingLedPaletteColorSettings();
      palette.Colors.AddRange(new[]
      {
        new RgbColor(255, 0, 0), //R
        new RgbColor(255, 74, 0), //O
        new RgbColor(255, 148, 0), //Y
        new RgbColor(255, 223, 0), //Y
        new RgbColor(170, 255, 0), //G
        new RgbColor(21, 255, 0), //G
        new RgbColor(0, 127, 127), //C
        new RgbColor(6, 0, 250), //B
        new RgbColor(50, 0, 219), //B
        new RgbColor(88, 0, 215), //B
        new RgbColor(118, 0, 246), //P
        new RgbColor(180,0,148)//P
      });
      result.PaletteSettings = palette;

      result.IndexSettings = GetIndexes();

      OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
      modeSettings.EffectType = (PlatinumDeviceLedEffectType)preferences.EffectType;
      modeSettings.Cycles.Add(new LedCycleSettings
      {
        Mode = preferences.Direction == PlatinumDeviceLedEffectDirection.Forward ? LedCycleMode.BlendShiftUp : LedCycleMode.BlendShiftDown,
        Rate = GetLFO(preferences.Speed),
        FirstIndex = 0,
        LastIndex = (byte)(palette.Colors.Count - 1) //inclusive
      });
      result.ModeSettings = modeSettings;

      return result;
    }

    private static OutgoingLedPaletteIndexSettings GetIndexes()
    {
      // Expands to 24 entries, 16 zeros and then slots 0–7, so the last eight indexes start on the
      // first eight palette colours.
      byte[] indexes = { 0, 1, 2, 3, 4, 5, 6, 7 };
      byte[] copy = HardwareLedHelper.ExpandIndexes(indexes);

      return new OutgoingLedPaletteIndexSettings(copy);
    }

    private static UInt16 GetLFO(PlatinumDeviceLedEffectSpeed speed)
    {
      switch (speed)
      {
        case PlatinumDeviceLedEffectSpeed.Fast: return 3500;
        case PlatinumDeviceLedEffectSpeed.Medium: return 1732;
        case PlatinumDeviceLedEffectSpeed.Slow: return 1119;
        // Speed values other than the three listed give a rate of 0.
        default: return 0;
      }
    }
  }
}
