/*
 * Builds the clock-style LED settings for another fan variant. The structure matches the other
 * clock builders: GetSettings picks GetFixedSettings for Alternating and GetRandomSettings
 * otherwise. Here the index tables have 24 entries, the second cycle's fixed rate is 32, and both
 * builders take their speed rate from the single GetLFO. Every call builds fresh objects and
 * shares no state.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumCooler.Led.Hardware
{
  internal static class ClockEffectML
  {
    public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
    {
      // Only Alternating takes the fixed path; every other colour mode falls through to the random
      // layout.
      if (preferences.ColorMode == PlatinumDeviceLedColorMode.Alternating)
        return GetFixedSettings(preferences);
      return GetRandomSettings(preferences);
    }

    /// <summary>
    /// The palette holds maxLedCount + 1 default colours, with slot 0 then set to the first user
    /// colour. Assigning slot 0 only works after the fill loop has created it.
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
      outgoingLedSettings.IndexSettings = GetIndexes(preferences.FanType, preferences.Direction, maxLedCount);
      OutgoingLedModeSettings mode = new OutgoingLedModeSettings(preferences.Brightness)
      {
        EffectType = preferences.EffectType
      };
      // The byte cast on maxLedCount - 1 wraps to 255 when the count is 0.
      mode.Cycles.Add(new LedCycleSettings()
      {
        Mode = LedCycleMode.BlendCopyUp,
        Rate = GetLFO(preferences.Speed),
        FirstIndex = 0,
        LastIndex = (byte)((int)maxLedCount - 1)
      });
      // Overlaps the first cycle's range shifted up by one slot, and uses this file's fixed rate
      // of 32.
      mode.Cycles.Add(new LedCycleSettings()
      {
        Mode = LedCycleMode.CopyAllDown,
        Rate = 32,
        FirstIndex = 1,
        LastIndex = maxLedCount
      });
      outgoingLedSettings.ModeSettings = mode;
      return outgoingLedSettings;
    }

    /// <summary>
    /// Returns the 24-entry table as-is for Forward, and otherwise a copy mirrored by
    /// HardwareLedHelper.Mirror.
    /// </summary>
    private static OutgoingLedPaletteIndexSettings GetIndexes(PlatinumCoolerFanType fanType, PlatinumDeviceLedEffectDirection effectDirection, int count)
    {
      byte[] array = new byte[24]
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
        (byte) 4,
        (byte) 16,
        (byte) 17,
        (byte) 18,
        (byte) 19,
        (byte) 20,
        (byte) 21,
        (byte) 22,
        (byte) 23
      };
      // The pivot is count - 1 computed in uint and cut to byte, so a count of 24 gives 23 and a
      // count of 0 gives 255.
      return new OutgoingLedPaletteIndexSettings(effectDirection == PlatinumDeviceLedEffectDirection.Forward ? array : HardwareLedHelper.Mirror(array, (byte) ((uint) (byte) count - 1U)));
    }

    /// <summary>
    /// Slow gives the highest rate and Fast the lowest; an unlisted speed yields 0. The random path
    /// calls this same method.
    /// </summary>
    private static ushort GetLFO(PlatinumDeviceLedEffectSpeed speed)
    {
      switch (speed)
      {
        case PlatinumDeviceLedEffectSpeed.Slow:
          return 8300;
        case PlatinumDeviceLedEffectSpeed.Medium:
          return 4160;
        case PlatinumDeviceLedEffectSpeed.Fast:
          return 2048;
        default:
          return 0;
      }
    }

    /// <summary>
    /// Fills all maxLedCount + 1 slots with the first user colour and points RandomColorIndex0 at
    /// slot 0. The speed cycle covers 1 to maxLedCount, and a rate-32 copy covers slots 0 to 1.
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
        Rate = 32,
        FirstIndex = 0,
        LastIndex = 1
      });
      outgoingLedSettings.ModeSettings = mode;
      return outgoingLedSettings;
    }

    private static OutgoingLedPaletteIndexSettings GetRandomIndexes(PlatinumCoolerFanType fanType, PlatinumDeviceLedEffectDirection effectDirection, int count)
    {
      byte[] array = new byte[24]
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
        (byte) 5,
        (byte) 17,
        (byte) 18,
        (byte) 19,
        (byte) 20,
        (byte) 21,
        (byte) 22,
        (byte) 23,
        (byte) 24
      };
      // Mirrors around count + 1, so a count of 24 gives a pivot of 25. Each table entry is one
      // above its fixed-layout counterpart.
      return new OutgoingLedPaletteIndexSettings(effectDirection == PlatinumDeviceLedEffectDirection.Forward ? array : HardwareLedHelper.Mirror(array, (byte) ((uint) (byte) count + 1U)));
    }
  }
}
