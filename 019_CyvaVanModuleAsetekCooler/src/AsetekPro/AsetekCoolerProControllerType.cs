/*
 * Four controller kinds: speed or mode, for the pump or the fans.
 */
namespace CyvaVan.Module.AsetekCooler.AsetekPro
{
    public enum AsetekCoolerProControllerType
    {
        PumpSpeed,
        FanSpeed,
        PumpMode,
        FanMode
    }
}
