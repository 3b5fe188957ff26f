/*
 * Builds settings with an all-black palette of HardwareLedHelper.MaxLedCount entries and an
 * identity index table, where entry n holds n. Only brightness is read from preferences. The
 * effect type comes from the caller's argument.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings;

namespace CyvaVan.Module.PlatinumCooler.Led.Hardware
{
    internal static class DisabledEffect
    {
        public static OutgoingLedSettings GetSettings(PlatinumDeviceLedEffectType effectType, PlatinumDeviceLedPreferences preferences)
        {
            var settings = new OutgoingLedSettings();

            var paletteSettings = new OutgoingLedPaletteColorSettings();
            var blackColor = new RgbColor();

            for (int i = 0; i < HardwareLedHelper.MaxLedCount; i++)
            {
                paletteSettings.Colors.Add(blackColor);
            }

            settings.PaletteSettings = paletteSettings;

            var indexSettings = new OutgoingLedPaletteIndexSettings();

            // Each index equals its position, so every position points at its own black entry.
            for (byte i = 0; i < HardwareLedHelper.MaxLedCount; i++)
            {
                indexSettings.Indexes.Add(i);
            }

            settings.IndexSettings = indexSettings;

            // EffectType is taken from the effectType argument, not from preferences.EffectType as
            // in the color wave builders.
            settings.ModeSettings = new OutgoingLedModeSettings(preferences.Brightness)
            {
                EffectType = effectType
            };

            return settings;
        }
    }
}
