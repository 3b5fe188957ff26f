/*
 * Coolit settings written through Registers.Write, numbered from FanMode 0 to LedMode 4.
 */
namespace CyvaVan.Common.DevicesDefinitions.Coolit
{
    public enum CoolitControllerType
    {
        FanMode,
        FanPWM,
        FanRPM,
        FanManualTemperature,
        LedMode
    }
}
