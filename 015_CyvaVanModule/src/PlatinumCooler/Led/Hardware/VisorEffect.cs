/*
 * Routes LED preferences to the visor builder for their fan type: ML, HD and LL each go to their
 * own builder, and any other FanType value falls to VisorEffectNone. The preferences are passed
 * through unchanged, and the chosen builder's settings are returned as is.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings;

namespace CyvaVan.Module.PlatinumCooler.Led.Hardware
{
    internal static class VisorEffect
    {
        public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
        {
            switch (preferences.FanType)
            {
                case PlatinumCoolerFanType.ML:
                    return VisorEffectML.GetSettings(preferences);

                case PlatinumCoolerFanType.HD:
                    return VisorEffectHD.GetSettings(preferences);

                case PlatinumCoolerFanType.LL:
                    return VisorEffectLL.GetSettings(preferences);

                default:
                    return VisorEffectNone.GetSettings(preferences);
            }
        }
    }
}
