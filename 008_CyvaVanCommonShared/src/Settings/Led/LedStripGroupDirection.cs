/*
 * Eight directions for an LED strip group; Forward is zero and so is the default.
 */
namespace CyvaVan.Common.Shared.Settings.Led
{
    public enum LedStripGroupDirection
    {
        Forward,
        Backward,
        Left,
        Right,
        Clockwise,
        CounterClockwise,
        BottomToTop,
        TopToBottom,
    }
}
