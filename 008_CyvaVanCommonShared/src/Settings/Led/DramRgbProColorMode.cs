/*
 * Three colour modes; Static is zero, so it is the default.
 */
namespace CyvaVan.Common.Shared.Settings.Led
{
    public enum DramRgbProColorMode
    {
        Static,
        Random,
        Selected,
    }
}
