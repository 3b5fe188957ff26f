/*
 * Six effect directions; Up is zero and so is the default value.
 */
namespace CyvaVan.Common.Shared.Settings.Led
{
    public enum DramRgbProDirection
    {
        Up,
        Down,
        Left,
        Right,
        Clockwise,
        CounterClockwise,
    }
}
