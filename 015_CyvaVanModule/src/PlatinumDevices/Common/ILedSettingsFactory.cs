/*
 * Turns a device's LED preferences and a chosen effect type into the outgoing LED settings object.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;

using CyvaVan.Module.PlatinumDevices.Common.Settings;

namespace CyvaVan.Module.PlatinumDevices.Common
{
    internal interface ILedSettingsFactory
    {
        OutgoingLedSettings CreateSettings(PlatinumDeviceLedPreferences preferences, PlatinumDeviceLedEffectType effectType);
    }
}
