/*
 * Builds fixed lighting settings for the TronBlue effect: one preset palette color, an index range
 * starting at 0 and sized by the helper's maximum LED count, a brightness of 100, and the effect
 * type tagged as TronBlue.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using IndexSettings = CyvaVan.Module.PlatinumDevices.Common.Settings.OutgoingLedPaletteIndexSettings;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.Led.Hardware.Effects
{
    internal static class TronBlueEffect
    {
        /// <summary>
        /// These static values are shared, so every call produces the same color and brightness.
        /// </summary>
        static RgbColor ThronBlueColor = new RgbColor(64, 125, 255);
        static byte Brightness = 100;

        public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
        {
            var settings = new OutgoingLedSettings();
            settings.PaletteSettings = new OutgoingLedPaletteColorSettings(ThronBlueColor, 1);
            settings.IndexSettings = new IndexSettings(0, HardwareLedHelper.GetMaxLedCount());
            settings.ModeSettings = new OutgoingLedModeSettings(Brightness);
            settings.ModeSettings.EffectType = PlatinumDeviceLedEffectType.TronBlue;
            return settings;
        }
    }
}
