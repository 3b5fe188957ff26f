/*
 * Routes a color-wave request to the builder that matches the preferences' fan type, so each fan
 * family gets its own palette layout; any fan type other than ML, HD or LL goes to the None
 * builder.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;

using CyvaVan.Common.Shared;

using CyvaVan.Module.PlatinumDevices.Common.Settings;

namespace CyvaVan.Module.PlatinumCooler.Led.Hardware
{
    internal static class ColorWaveEffect
    {
        public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
        {
            switch (preferences.FanType)
            {
                case PlatinumCoolerFanType.ML:
                    return ColorWaveEffectML.GetSettings(preferences);

                case PlatinumCoolerFanType.HD:
                    return ColorWaveEffectHD.GetSettings(preferences);

                case PlatinumCoolerFanType.LL:
                    return ColorWaveEffectLL.GetSettings(preferences);

                default:
                    return ColorWaveEffectNone.GetSettings(preferences);
            }
        }
    }
}
