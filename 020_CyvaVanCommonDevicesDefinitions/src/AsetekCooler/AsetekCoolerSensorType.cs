/*
 * Cooler sensor kinds from DeviceName 0 to LedColor 5, with no FanPwm member.
 */
namespace CyvaVan.Common.DevicesDefinitions.AsetekCooler
{
    public enum AsetekCoolerSensorType
    {
        DeviceName,
        Temperature,
        FanRpm,
        PumpRpm,
        FirmwareVersion,
        LedColor
    }
}
