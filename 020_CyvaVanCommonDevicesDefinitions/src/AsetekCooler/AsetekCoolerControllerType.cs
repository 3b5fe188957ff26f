/*
 * Asetek cooler controller kinds, numbered implicitly from 0 (InitialSettings) to 7
 * (StoreSettings).
 */
namespace CyvaVan.Common.DevicesDefinitions.AsetekCooler
{
    public enum AsetekCoolerControllerType
    {
        InitialSettings,
        PumpRpm,
        FanRpm,
        PumpMode,
        FanMode,
        Led,
        ExternalTemperature,
        StoreSettings
    }
}
