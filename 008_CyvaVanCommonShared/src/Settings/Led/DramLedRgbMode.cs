/*
 * Ten RGB modes for DRAM LEDs; Off is zero, so an unset value means Off.
 */
namespace CyvaVan.Common.Shared.Settings.Led
{
    public enum DramLedRgbMode
    {
        Off,
        Static,
        ColorShift,
        ColorPulse,
        Rainbow,
        ColorCycle,
        Cascade,
        Behind,
        DirectInstant,
        DirectSmooth,
    }
}
