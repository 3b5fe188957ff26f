/*
 * Four extension methods convert Platinum LED mode, fan type, direction and speed from the
 * settings enums to the device-definition enums. Each is a plain numeric cast, so each pair of
 * enums must keep identical underlying values. A value with no match passes through as an
 * undefined member instead of failing.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;

namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{
    internal static class PlatinumLedModeExt
    {
        internal static PlatinumDeviceLedEffectType ToPlatinumDeviceLedEffectType(
            this PlatinumLedMode mode)
        {
            return (PlatinumDeviceLedEffectType)mode;
        }
    }

    internal static class PlatinumLedFanTypeExt
    {
        internal static PlatinumCoolerFanType ToPlatinumCoolerFanType(
            this PlatinumLedFanType mode)
        {
            return (PlatinumCoolerFanType)mode;
        }
    }

    internal static class PlatinumLedModeDirectionExt
    {
        internal static PlatinumDeviceLedEffectDirection ToPlatinumDeviceLedEffectDirection(
            this PlatinumLedModeDirection mode)
        {
            return (PlatinumDeviceLedEffectDirection)mode;
        }
    }

    internal static class PlatinumLedModeSpeedExt
    {
        internal static PlatinumDeviceLedEffectSpeed ToPlatinumDeviceLedEffectSpeed(
            this PlatinumLedModeSpeed mode)
        {
            // Speed casts through byte first; if the source's underlying type is wider, values
            // above 255 wrap, for example 256 becomes 0.
            return (PlatinumDeviceLedEffectSpeed)(byte)mode;
        }
    }
}
