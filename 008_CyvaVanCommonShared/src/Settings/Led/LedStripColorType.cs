/*
 * Three colour types for LED strips; Static is zero and is the default.
 */
namespace CyvaVan.Common.Shared.Settings.Led
{
    public enum LedStripColorType
    {
        Static,
        Random,
        Fixed,
    }
}
