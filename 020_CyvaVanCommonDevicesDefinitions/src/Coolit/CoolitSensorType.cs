/*
 * Coolit reading kinds from FanRpm 0 to LedColor 6; the order differs from the Asetek enums.
 */
namespace CyvaVan.Common.DevicesDefinitions.Coolit
{
    public enum CoolitSensorType
    {
        FanRpm,
        PumpRpm,
        Temperature,
        Led,
        DeviceName,
        FirmwareVersion,
        LedColor
    }
}
