/*
 * Three directions; LeftToRight is zero, so the default value is LeftToRight.
 */
namespace CyvaVan.Common.Shared.Settings.Led
{
    public enum DramLedSpeedDirection
    {
        LeftToRight,
        RightToLeft,
        Bottom,
    }
}
