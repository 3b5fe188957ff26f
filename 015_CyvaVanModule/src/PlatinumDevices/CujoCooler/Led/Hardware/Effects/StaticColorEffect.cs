/*
 * Builds a single-colour setting for the caller-given effect type. It holds a palette with the
 * colour, index settings built from slot 0 and GetMaxLedCount() (24), and mode settings carrying
 * the preference brightness. The three-argument overload passes paletteUpdate as false.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.Led.Hardware.Effects
{
  internal static class StaticColorEffect
  {
    public static OutgoingLedSettings GetSettings(PlatinumDeviceLedEffectType effectType, PlatinumDeviceLedPreferences preferences, RgbColor color)
    {
      return GetSettings(effectType, preferences, color, false);
    }
    public static OutgoingLedSettings GetSettings(PlatinumDeviceLedEffectType effectType, PlatinumDeviceLedPreferences preferences, RgbColor color, bool paletteUpdate)
    {
      OutgoingLedSettings result = new OutgoingLedSettings();

      OutgoingLedPaletteColorSettings paletteSettings = new OutgoingLedPaletteColorSettings();
      // With paletteUpdate the colour fills all 24 palette slots; otherwise the palette holds it
      // once.
      if (paletteUpdate)
      {
        for (int i = 0; i < HardwareLedHelper.GetMaxLedCount(); i++)
        {
          paletteSettings.Colors.Add(color);
        }
      }
      else
      {
        paletteSettings.Colors.Add(color);
      }
      result.PaletteSettings = paletteSettings;

      result.IndexSettings = new OutgoingLedPaletteIndexSettings(0, HardwareLedHelper.GetMaxLedCount());

      result.ModeSettings = new OutgoingLedModeSettings(preferences.Brightness);
      // The effect type comes from the parameter, not from preferences.EffectType.
      result.ModeSettings.EffectType = (PlatinumDeviceLedEffectType)effectType;

      return result;
    }
  }
}
