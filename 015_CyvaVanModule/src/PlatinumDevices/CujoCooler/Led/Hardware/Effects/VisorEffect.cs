/*
 * Builds the visor effect settings: GetSettings takes the alternating variant when ColorMode is
 * Alternating and the random variant otherwise. Both variants are public, so callers may also pick
 * one directly. Each uses a 28-slot palette, the same index pattern and the same three cycles: a
 * BlendPingPongTwoColors cycle over slots 2–25 at a speed-based rate, with copy cycles joining it
 * to the end slots 0 and 27. The variants differ in whether slots 0 and 27 hold the two preference
 * colours or are named by RandomColorIndex0 and RandomColorIndex1.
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
  internal static class VisorEffect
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
      OutgoingLedSettings result = new OutgoingLedSettings();

      OutgoingLedPaletteColorSettings palette = new OutgoingLedPaletteColorSettings();
      RgbColor color = new RgbColor();
      // Slots 0–27 start as default, and only the two ends take preference colours 0 and 1. The
      // copy cycles over 0–2 and 25–27 link those ends to the ping-pong range 2–25.
      for (int i = 0; i <= 27; i++)
      {
        palette.Colors.Add(color);
      }
      palette.Colors[0] = preferences.GetColor(0);
      palette.Colors[27] = preferences.GetColor(1);
      result.PaletteSettings = palette;

      OutgoingLedPaletteIndexSettings indexSettings = new OutgoingLedPaletteIndexSettings();
      result.IndexSettings = GetIndexes();

      OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
      modeSettings.EffectType = (PlatinumDeviceLedEffectType)preferences.EffectType;
      // Only the ping-pong cycle follows speed, for example 4096 at Medium; the two copy cycles
      // keep fixed rates of 24 and 1.
      modeSettings.Cycles.Add(new LedCycleSettings
      {
        Mode = LedCycleMode.BlendPingPongTwoColors,
        Rate = GetLFO(preferences.Speed),
        FirstIndex = 2,
        LastIndex = 25
      });
      modeSettings.Cycles.Add(new LedCycleSettings
      {
        Mode = LedCycleMode.CopyAllUp,
        Rate = 24,
        FirstIndex = 0,
        LastIndex = 2
      });
      modeSettings.Cycles.Add(new LedCycleSettings
      {
        Mode = LedCycleMode.CopyAllDown,
        Rate = 1,
        FirstIndex = 25,
        LastIndex = 27
      });
      result.ModeSettings = modeSettings;

      return result;
    }

    private static OutgoingLedPaletteIndexSettings GetIndexes()
    {
      // Every third slot from 3 to 24 lies inside the 2–25 ping-pong range. ExpandIndexes adds 16
      // leading zeros, giving 24 entries whose first 16 show slot 0.
      byte[] indexes = { 3, 6, 9, 12, 15, 18, 21, 24 };
      byte[] copy = HardwareLedHelper.ExpandIndexes(indexes);

      return new OutgoingLedPaletteIndexSettings(copy);
    }

    /// <summary>
    /// Rates double from Slow to Medium and triple at Fast; unknown speed values give 0.
    /// </summary>
    private static UInt16 GetLFO(PlatinumDeviceLedEffectSpeed speed)
    {
      switch (speed)
      {
        case PlatinumDeviceLedEffectSpeed.Fast: return 6144;
        case PlatinumDeviceLedEffectSpeed.Medium: return 4096;
        case PlatinumDeviceLedEffectSpeed.Slow: return 2048;
        default: return 0;
      }
    }

    public static OutgoingLedSettings GetRandomSettings(PlatinumDeviceLedPreferences preferences)
    {
      OutgoingLedSettings result = new OutgoingLedSettings();

      OutgoingLedPaletteColorSettings palette = new OutgoingLedPaletteColorSettings();
      RgbColor empty = new RgbColor();
      // Same 28-slot layout as the alternating variant, but the end slots stay default.
      // RandomColorIndex0 and RandomColorIndex1 name slots 0 and 27 in place of the preference
      // colours.
      for (int i = 0; i <= 27; i++)
      {
        palette.Colors.Add(empty);
      }
      result.PaletteSettings = palette;

      OutgoingLedPaletteIndexSettings indexSettings = new OutgoingLedPaletteIndexSettings();
      result.IndexSettings = GetIndexes();

      OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
      modeSettings.EffectType = (PlatinumDeviceLedEffectType)preferences.EffectType;
      modeSettings.Cycles.Add(new LedCycleSettings
      {
        Mode = LedCycleMode.BlendPingPongTwoColors,
        Rate = GetLFO(preferences.Speed),
        FirstIndex = 2,
        LastIndex = 25
      });
      // Slot 0 is the source of the CopyAllUp cycle over 0–2 added next.
      modeSettings.RandomColorIndex0 = 0;
      modeSettings.Cycles.Add(new LedCycleSettings
      {
        Mode = LedCycleMode.CopyAllUp,
        Rate = 24,
        FirstIndex = 0,
        LastIndex = 2
      });
      // Slot 27 is the end of the CopyAllDown cycle over 25–27 added next.
      modeSettings.RandomColorIndex1 = 27;
      modeSettings.Cycles.Add(new LedCycleSettings
      {
        Mode = LedCycleMode.CopyAllDown,
        Rate = 1,
        FirstIndex = 25,
        LastIndex = 27
      });
      result.ModeSettings = modeSettings;

      return result;
    }
  }
}
