/*
 * Fan modes: default, three presets, custom, two fixed modes, max and zero rpm.
 */
namespace CyvaVan.Common.Shared.Settings
{
    public enum ConfigurableFanMode
    {
        FanModeDefault,
        FanModeQuiet,
        FanModeBalanced,
        FanModePerformance,
        FanModeCustom,
        FanModeFixed,
        FanModeFixedRpm,
        FanModeMax,
        FanModeZeroRpm,
    }
}
