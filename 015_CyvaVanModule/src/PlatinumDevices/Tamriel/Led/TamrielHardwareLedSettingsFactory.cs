/*
 * Hardware LED settings factory that adds the ColorWarp effect and hands every other effect type
 * to the base factory.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Module.PlatinumCooler.Led.Hardware;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Tamriel.Led.Hardware;

namespace CyvaVan.Module.PlatinumDevices.Tamriel.Led
{
    /// <summary>
    /// Led settings factory for Tamriel hardware effects
    /// </summary>
    internal class TamrielHardwareLedSettingsFactory : HardwareLedSettingsFactory
    {
        /// <summary>
        /// This override is the only difference from the base factory. ColorWarp is built by
        /// ColorWarpEffect from the preferences, and any other type falls through to the base
        /// implementation, so the base effects stay available unchanged.
        /// </summary>
        protected override OutgoingLedSettings GetEffectSettings(PlatinumDeviceLedPreferences preferences, PlatinumDeviceLedEffectType effectType)
        {
            switch (effectType)
            {
                // Tamriel
                case PlatinumDeviceLedEffectType.ColorWarp:
                    return ColorWarpEffect.GetSettings(preferences);
                default:
                    return base.GetEffectSettings(preferences, effectType);
            }
        }
    }
}
