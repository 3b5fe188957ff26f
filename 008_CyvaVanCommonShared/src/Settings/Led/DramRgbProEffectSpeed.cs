/*
 * Three effect speeds; Slow is zero, so the default value is Slow.
 */
namespace CyvaVan.Common.Shared.Settings.Led
{
    public enum DramRgbProEffectSpeed
    {
        Slow,
        Medium,
        Fast,
    }
}
