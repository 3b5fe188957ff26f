/*
 * Three LED strip group speeds; Slow is zero and so is the default.
 */
namespace CyvaVan.Common.Shared.Settings.Led
{
    public enum LedStripGroupSpeed
    {
        Slow,
        Middle,
        Fast,
    }
}
