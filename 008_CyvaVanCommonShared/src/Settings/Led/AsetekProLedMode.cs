/*
 * Six LED modes; Static is zero and so is the default value.
 */
namespace CyvaVan.Common.Shared.Settings.Led
{
    public enum AsetekProLedMode
    {
        Static,
        Blink,
        ColorPulse,
        ColorShift,
        Rainbow,
        Temperature,
    }
}
