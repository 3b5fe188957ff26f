/*
 * Builds reactive-effect settings with brightness and effect type from the preferences. When both
 * preference arrays hold at least three entries, it also adds three temperature and colour pairs.
 * The palette is one default colour, and each of the GetMaxLedCount() (24) indexes points to slot
 * 0.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.Led.Hardware.Effects
{
  internal static class ReactiveEffect
  {
    public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
    {
      OutgoingLedSettings result = new OutgoingLedSettings();

      OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
      modeSettings.EffectType = (PlatinumDeviceLedEffectType)preferences.EffectType;
      // With fewer than three temperatures or colours, TemperatureSettings stays unset. Extra
      // entries beyond the first three are never copied.
      if (preferences.Temperatures.Length >= 3 && preferences.Colors.Length >= 3)
      {
        OutgoingLedTemperatureSettings temperatureSettings = new OutgoingLedTemperatureSettings(true);
        for (int i = 0; i < 3; i++)
        {
          temperatureSettings.Temps.Add((sbyte)preferences.Temperatures[i]);
          temperatureSettings.Colors.Add(preferences.Colors[i]);
        }
        modeSettings.TemperatureSettings = temperatureSettings;
      }
      result.ModeSettings = modeSettings;


      OutgoingLedPaletteColorSettings paletteSettings = new OutgoingLedPaletteColorSettings();
      RgbColor color = new RgbColor();
      paletteSettings.Colors.Add(color);
      result.PaletteSettings = paletteSettings;

      OutgoingLedPaletteIndexSettings indexSettings = new OutgoingLedPaletteIndexSettings();
      // GetMaxLedCount gives 16 + 8 = 24, so 24 zero indexes are added, all pointing at the single
      // palette colour.
      for (int i = 0; i < HardwareLedHelper.GetMaxLedCount(); i++)
      {
        indexSettings.Indexes.Add(0);
      }
      result.IndexSettings = indexSettings;

      return result;
    }
  }
}
