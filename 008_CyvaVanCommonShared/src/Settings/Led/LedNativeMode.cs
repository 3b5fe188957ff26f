/*
 * Five native LED modes; None is zero and so is the default.
 */
namespace CyvaVan.Common.Shared.Settings.Led
{
    public enum LedNativeMode
    {
        None,
        Disconnected,
        Fixed,
        SpFan,
        NonSpFan,
    }
}
