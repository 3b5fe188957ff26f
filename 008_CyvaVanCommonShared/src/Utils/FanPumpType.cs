/*
 * Kinds of fan or pump; None and Unknown come last, so zero is AsetekFan, not None.
 */
namespace CyvaVan.Common.Shared.Utils
{
    public enum FanPumpType
    {
        AsetekFan,
        AsetekPump,
        AsetekProPump,
        BarbudaFan,
        CoolitFan,
        CoolitPump,
        CoolingNodeFanPump,
        PlatinumDeviceFan,
        PlatinumDevicePump,
        WhiptailFanPump,
        None,
        Unknown,
    }
}
