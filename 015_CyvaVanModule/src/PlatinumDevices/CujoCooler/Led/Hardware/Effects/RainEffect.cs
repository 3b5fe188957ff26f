/*
 * Builds the LED settings for the rain effect: GetSettings uses the two-colour gradient variant
 * when ColorMode is Alternating and the random-colour variant otherwise. Both variants fill a
 * palette with default slots and take an 8-entry index pattern padded by
 * HardwareLedHelper.ExpandIndexes. They also add BlendShiftUp cycles over palette slots 1–19 and
 * 21–39 at rates from GetLFO and GetSecondLFO, so the two halves run at different speeds.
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
  internal static class RainEffect
  {
    public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
    {
      // Every colour mode other than Alternating falls through to the random variant.
      if (preferences.ColorMode == PlatinumDeviceLedColorMode.Alternating)
      {
        return GetAlternatingSettings(preferences);
      }
      return GetRandomSettings(preferences);
    }

    private static OutgoingLedSettings GetAlternatingSettings(PlatinumDeviceLedPreferences preferences)
    {
      OutgoingLedSettings result = new OutgoingLedSettings();
      OutgoingLedPaletteColorSettings palette = new OutgoingLedPaletteColorSettings();

      RgbColor first = preferences.GetColor(0);
      RgbColor second = preferences.GetColor(1);
      RgbColor empty = new RgbColor();
      // Fills slots 0 through 40 (41 entries) with a default colour so the fixed writes below and
      // both cycle ranges fall inside the list; slots not written stay default.
      for (int i = 0; i <= 40; i++)
      {
        palette.Colors.Add(empty);
      }
      // Slots 1–4 form a gradient from the first to the second preference colour, and Blend
      // weights its first argument by the amount: with red channels 255 and 0 the slots read 255,
      // 168, 84, 0.
      palette.Colors[1] = first;
      palette.Colors[2] = HardwareLedHelper.Blend(first, second, .66);
      palette.Colors[3] = HardwareLedHelper.Blend(first, second, .33);
      palette.Colors[4] = second;
      // Slots 21–24 repeat the gradient so the 21–39 cycle starts from the same colours as the
      // 1–19 cycle.
      palette.Colors[21] = first;
      palette.Colors[22] = HardwareLedHelper.Blend(first, second, .66);
      palette.Colors[23] = HardwareLedHelper.Blend(first, second, .33);
      palette.Colors[24] = second;
      result.PaletteSettings = palette;

      result.IndexSettings = GetIndexesAlternating();

      OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
      modeSettings.EffectType = (PlatinumDeviceLedEffectType)preferences.EffectType;
      // The two cycles leave slots 0 and 20 out of both ranges and differ only in rate, for
      // example 1750 against 1400 at Medium.
      modeSettings.Cycles.Add(new LedCycleSettings
      {
        Mode = LedCycleMode.BlendShiftUp,
        Rate = GetLFO(preferences.Speed),
        FirstIndex = 1,
        LastIndex = 19
      });
      modeSettings.Cycles.Add(new LedCycleSettings
      {
        Mode = LedCycleMode.BlendShiftUp,
        Rate = GetSecondLFO(preferences.Speed),
        FirstIndex = 21,
        LastIndex = 39
      });
      result.ModeSettings = modeSettings;

      return result;
    }

    private static OutgoingLedPaletteIndexSettings GetIndexesAlternating()
    {
      // ExpandIndexes puts 16 zero entries in front, giving 24 indexes: the first 16 show slot 0,
      // and the last eight pick slots from both cycle ranges.
      byte[] indexes = { 39, 3, 8, 24, 11, 4, 22, 26 };
      byte[] copy = HardwareLedHelper.ExpandIndexes(indexes);

      return new OutgoingLedPaletteIndexSettings(copy);
    }

    /// <summary>
    /// Rate for the 1–19 cycle; speed values other than the three listed give 0.
    /// </summary>
    private static UInt16 GetLFO(PlatinumDeviceLedEffectSpeed speed)
    {
      switch (speed)
      {
        case PlatinumDeviceLedEffectSpeed.Fast: return 2997;
        case PlatinumDeviceLedEffectSpeed.Medium: return 1750;
        case PlatinumDeviceLedEffectSpeed.Slow: return 1536;
        default: return 0;
      }
    }

    private static OutgoingLedSettings GetRandomSettings(PlatinumDeviceLedPreferences preferences)
    {
      OutgoingLedSettings result = new OutgoingLedSettings();

      OutgoingLedPaletteColorSettings palette = new OutgoingLedPaletteColorSettings();
      RgbColor first = preferences.GetColor(0);
      RgbColor second = preferences.GetColor(1);
      RgbColor empty = new RgbColor();
      // Forty default slots, 0–39, with no preference colour written; slots 0 and 20 are the ones
      // named by RandomColorIndex0 and RandomColorIndex1 below.
      for (int i = 0; i < 40; i++)
      {
        palette.Colors.Add(empty);
      }
      result.PaletteSettings = palette;

      result.IndexSettings = GetIndexesRandom();

      OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
      modeSettings.EffectType = (PlatinumDeviceLedEffectType)preferences.EffectType;
      modeSettings.RandomColorIndex0 = 0;
      modeSettings.RandomColorIndex1 = 20;
      // Each shift range gets copy cycles at its edges: CopyAllUp over 0–2 and CopyAllDown over
      // 19–20 around 1–19, and CopyAllUp over 20–23 beside 21–39. Only the shift cycles follow
      // speed, and the copies keep fixed rates of 19 and 1.
      modeSettings.Cycles.Add(new LedCycleSettings
      {
        Mode = LedCycleMode.BlendShiftUp,
        Rate = GetLFO(preferences.Speed),
        FirstIndex = 1,
        LastIndex = 19
      });
      modeSettings.Cycles.Add(new LedCycleSettings
      {
        Mode = LedCycleMode.CopyAllUp,
        Rate = 19,
        FirstIndex = 0,
        LastIndex = 2
      });
      modeSettings.Cycles.Add(new LedCycleSettings
      {
        Mode = LedCycleMode.CopyAllDown,
        Rate = 1,
        FirstIndex = 19,
        LastIndex = 20
      });
      modeSettings.Cycles.Add(new LedCycleSettings
      {
        Mode = LedCycleMode.BlendShiftUp,
        Rate = GetSecondLFO(preferences.Speed),
        FirstIndex = 21,
        LastIndex = 39
      });
      modeSettings.Cycles.Add(new LedCycleSettings
      {
        Mode = LedCycleMode.CopyAllUp,
        Rate = 19,
        FirstIndex = 20,
        LastIndex = 23
      });
      result.ModeSettings = modeSettings;

      return result;
    }

    private static OutgoingLedPaletteIndexSettings GetIndexesRandom()
    {
      // Expanded to 24 entries like the alternating pattern: 16 zeros, then these eight slots.
      byte[] indexes = { 5, 34, 14, 30, 10, 26, 9, 27 };
      byte[] copy = HardwareLedHelper.ExpandIndexes(indexes);
      return new OutgoingLedPaletteIndexSettings(copy);

    }

    /// <summary>
    /// Rate for the 21–39 cycle, lower than GetLFO at each speed (Fast 2397 against 2997); unknown
    /// speeds give 0.
    /// </summary>
    private static UInt16 GetSecondLFO(PlatinumDeviceLedEffectSpeed speed)
    {
      switch (speed)
      {
        case PlatinumDeviceLedEffectSpeed.Fast: return 2397;
        case PlatinumDeviceLedEffectSpeed.Medium: return 1400;
        case PlatinumDeviceLedEffectSpeed.Slow: return 1228;
        default: return 0;
      }
    }
  }
}
