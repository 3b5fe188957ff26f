/*
 * Builds the clock-style LED settings for the third fan variant, with the same two-path layout as
 * the other clock builders. GetSettings chooses the fixed path for Alternating and the random path
 * otherwise. This variant uses 16-entry index tables, a fixed second-cycle rate of 25 and its own
 * GetLFO values, which both paths share. The methods are static and stateless, so each call yields
 * new settings objects.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumCooler.Led.Hardware
{
  internal static class ClockEffectNone
  {
    public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
    {
      // Any colour mode other than Alternating, including unlisted ones, uses the random layout.
      if (preferences.ColorMode == PlatinumDeviceLedColorMode.Alternating)
        return GetFixedSettings(preferences);
      return GetRandomSettings(preferences);
    }

    /// <summary>
    /// Only palette slot 0 carries the user's first colour; slots 1 to maxLedCount stay default.
    /// The palette must be filled before slot 0 can be assigned.
    /// </summary>
    public static OutgoingLedSettings GetFixedSettings(PlatinumDeviceLedPreferences preferences)
    {
      OutgoingLedSettings outgoingLedSettings = new OutgoingLedSettings();
      OutgoingLedPaletteColorSettings paletteColorSettings = new OutgoingLedPaletteColorSettings();
      RgbColor transparent = default(RgbColor);
      byte maxLedCount = HardwareLedHelper.GetMaxLedCount(preferences.FanType);
      for (int i = 0; i <= maxLedCount; i++)
        paletteColorSettings.Colors.Add(transparent);
      paletteColorSettings.Colors[0] = preferences.GetColor(0);
      outgoingLedSettings.PaletteSettings = paletteColorSettings;
      // The fanType argument is passed along, but the table returned is always the same 16
      // entries.
      outgoingLedSettings.IndexSettings = GetIndexes(preferences.FanType, preferences.Direction, maxLedCount);
      OutgoingLedModeSettings mode = new OutgoingLedModeSettings(preferences.Brightness)
      {
        EffectType = preferences.EffectType
      };
      // Spans 0 to maxLedCount - 1; the byte cast wraps to 255 if maxLedCount is 0.
      mode.Cycles.Add(new LedCycleSettings()
      {
        Mode = LedCycleMode.BlendCopyUp,
        Rate = GetLFO(preferences.Speed),
        FirstIndex = 0,
        LastIndex = (byte)((int)maxLedCount - 1)
      });
      // Runs one slot higher than the first cycle, at this file's fixed rate of 25.
      mode.Cycles.Add(new LedCycleSettings()
      {
        Mode = LedCycleMode.CopyAllDown,
        Rate = 25,
        FirstIndex = 1,
        LastIndex = maxLedCount
      });
      outgoingLedSettings.ModeSettings = mode;
      return outgoingLedSettings;
    }

    private static OutgoingLedPaletteIndexSettings GetIndexes(PlatinumCoolerFanType fanType, PlatinumDeviceLedEffectDirection effectDirection, int count)
    {
      byte[] array = new byte[16]
      {
        (byte) 14,
        (byte) 15,
        (byte) 12,
        (byte) 13,
        (byte) 5,
        (byte) 6,
        (byte) 7,
        (byte) 8,
        (byte) 9,
        (byte) 10,
        (byte) 11,
        (byte) 0,
        (byte) 1,
        (byte) 2,
        (byte) 3,
        (byte) 4
      };
      // Forward keeps the table; other directions mirror it around count - 1, for example 15 for a
      // count of 16.
      return new OutgoingLedPaletteIndexSettings(effectDirection == PlatinumDeviceLedEffectDirection.Forward ? array : HardwareLedHelper.Mirror(array, (byte) ((uint) (byte) count - 1U)));
    }

    /// <summary>
    /// Every one of the maxLedCount + 1 slots gets the first user colour, and the random colour
    /// index is slot 0. The speed cycle covers 1 to maxLedCount, and the rate-25 copy covers slots
    /// 0 to 1.
    /// </summary>
    public static OutgoingLedSettings GetRandomSettings(PlatinumDeviceLedPreferences preferences)
    {
      OutgoingLedSettings outgoingLedSettings = new OutgoingLedSettings();
      OutgoingLedPaletteColorSettings paletteColorSettings = new OutgoingLedPaletteColorSettings();
      RgbColor color = preferences.GetColor(0);
      byte maxLedCount = HardwareLedHelper.GetMaxLedCount(preferences.FanType);
      for (int i = 0; i <= maxLedCount; i++)
        paletteColorSettings.Colors.Add(color);
      outgoingLedSettings.PaletteSettings = paletteColorSettings;
      outgoingLedSettings.IndexSettings = GetRandomIndexes(preferences.FanType, preferences.Direction, maxLedCount);
      OutgoingLedModeSettings mode = new OutgoingLedModeSettings(preferences.Brightness)
      {
        EffectType = preferences.EffectType,
        RandomColorIndex0 = 0
      };
      mode.Cycles.Add(new LedCycleSettings()
      {
        Mode = LedCycleMode.BlendCopyUp,
        Rate = GetLFO(preferences.Speed),
        FirstIndex = 1,
        LastIndex = maxLedCount
      });
      mode.Cycles.Add(new LedCycleSettings()
      {
        Mode = LedCycleMode.CopyAllUp,
        Rate = 25,
        FirstIndex = 0,
        LastIndex = 1
      });
      outgoingLedSettings.ModeSettings = mode;
      return outgoingLedSettings;
    }

    private static OutgoingLedPaletteIndexSettings GetRandomIndexes(PlatinumCoolerFanType fanType, PlatinumDeviceLedEffectDirection effectDirection, int count)
    {
      byte[] array = new byte[16]
      {
        (byte) 15,
        (byte) 16,
        (byte) 13,
        (byte) 14,
        (byte) 6,
        (byte) 7,
        (byte) 8,
        (byte) 9,
        (byte) 10,
        (byte) 11,
        (byte) 12,
        (byte) 1,
        (byte) 2,
        (byte) 3,
        (byte) 4,
        (byte) 5
      };
      // The mirror pivot here is count + 1, for example 17 for a count of 16, in line with the
      // table starting one higher than the fixed one.
      return new OutgoingLedPaletteIndexSettings(effectDirection == PlatinumDeviceLedEffectDirection.Forward ? array : HardwareLedHelper.Mirror(array, (byte) ((uint) (byte) count + 1U)));
    }

    /// <summary>
    /// Slow maps to the highest rate and Fast to the lowest. Any other speed value returns 0, which
    /// both the fixed and random cycles then use.
    /// </summary>
    private static ushort GetLFO(PlatinumDeviceLedEffectSpeed speed)
    {
      switch (speed)
      {
        case PlatinumDeviceLedEffectSpeed.Slow:
          return 8520;
        case PlatinumDeviceLedEffectSpeed.Medium:
          return 4260;
        case PlatinumDeviceLedEffectSpeed.Fast:
          return 2128;
        default:
          return 0;
      }
    }
  }
}
