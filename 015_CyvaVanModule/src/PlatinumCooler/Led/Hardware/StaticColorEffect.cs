using System;
using System.Linq;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumCooler.Led.Hardware
{
    using PlatinumDevices = CyvaVan.Common.DevicesDefinitions.PlatinumDevices;

    /// <summary>
    /// Implements platinum coolers led settings specific to static color effect.
    /// </summary>
    static class StaticColorEffect
    {
        #region Public Members
        
        /// <summary>
        /// Gets settings specific to the static led effect according to specified preferences.
        /// </summary>
        /// <param name="effectType">Settingsled effect type.</param>
        /// <param name="preferences">Cooler's LED preferences.</param>
        /// <param name="color">Color of the static led.</param>
        /// <returns>Static led settings specific to cooler hardware</returns>
        public static OutgoingLedSettings GetSettings(PlatinumDevices.PlatinumDeviceLedEffectType effectType, PlatinumDeviceLedPreferences preferences, RgbColor color)
        {
            // Uses a single-colour palette; the index range below still spans every LED of the fan
            // type.
            return GetSettings(effectType, preferences, color, false);
        }

        /// <summary>
        /// Gets settings specific to the static led effect according to specified preferences.
        /// </summary>
        /// <param name="effectType">Settingsled effect type.</param>
        /// <param name="preferences">Cooler's LED preferences.</param>
        /// <param name="color">Color of the static led.</param>
        /// <param name="paletteUpdate">Boolean value that is true if the function is called from color palette slider rPM synchronization effects.</param>
        /// <returns>Static led settings specific to cooler hardware.</returns>
        public static OutgoingLedSettings GetSettings(PlatinumDevices.PlatinumDeviceLedEffectType effectType, PlatinumDeviceLedPreferences preferences, RgbColor color, Boolean paletteUpdate)
        {
            OutgoingLedSettings settings = new OutgoingLedSettings();

            #region PaletteColorSettings

            OutgoingLedPaletteColorSettings paletteColorSettings = new OutgoingLedPaletteColorSettings();
            
            // A palette update puts the colour in every LED slot, so each palette entry holds the
            // same colour. Otherwise one entry is shared by all LEDs through the index settings.
            if (paletteUpdate)
            {
                for (Int32 i = 0; i < HardwareLedHelper.GetMaxLedCount(preferences.FanType); i++)
                {
                    paletteColorSettings.Colors.Add(color);
                }
            }
            else
            {
                paletteColorSettings.Colors.Add(color);
            }

            settings.PaletteSettings = paletteColorSettings;

            #endregion

            #region PaletteIndexSettings

            // Maps all LEDs for this fan type, starting at palette entry 0.
            settings.IndexSettings = new OutgoingLedPaletteIndexSettings(0, HardwareLedHelper.GetMaxLedCount(preferences.FanType));

            #endregion

            #region ModeSettings

            settings.ModeSettings = new OutgoingLedModeSettings(preferences.Brightness);
            settings.ModeSettings.EffectType = effectType;

            #endregion

            return settings;
        }

        #endregion
    }
}
