using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;

using CyvaVan.Common.Shared;

using CyvaVan.Module.PlatinumDevices.Common.Settings;

namespace CyvaVan.Module.PlatinumCooler.Led.Hardware
{
    /// <summary>
    /// Picks the clock layout for the fan model; each model has its own LED map and rates.
    /// </summary>
    internal static class ClockEffect
    {
        public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
        {
            switch (preferences.FanType)
            {
                case PlatinumCoolerFanType.ML:
                    return ClockEffectML.GetSettings(preferences);

                case PlatinumCoolerFanType.HD:
                    return ClockEffectHD.GetSettings(preferences);

                case PlatinumCoolerFanType.LL:
                    return ClockEffectLL.GetSettings(preferences);

                default:
                    return ClockEffectNone.GetSettings(preferences);
            }
        }
    }
}
