/*
 * Pro cooler sensor kinds numbered 0 to 9; PumpRpm is 4 here but 3 in AsetekCoolerSensorType.
 */
namespace CyvaVan.Common.DevicesDefinitions.AsetekCooler
{
    public enum AsetekCoolerProSensorType
    {
        DeviceName,
        Temperature,
        FanRpm,
        FanPwm,
        PumpRpm,
        FirmwareVersion,
        Led,
        LedColor,
        FirmwarePercentage,
        FirmwareError,
    }
}
