/*
 * Byte fan control modes: temperature-driven defaults, fixed PWM or RPM targets with or without
 * fallback, and 255 for an unset value.
 */
namespace CyvaVan.Module.PlatinumDevices.Common.Enums
{
    /// <summary>
    /// Hardware fan control types
    /// </summary>
    public enum FanMode : byte
    {
        DefaultUsingInternalTemp = 0,
        DefaultUsingExternalTemp = 1,
        FixedPWM = 2,
        FixedPWMWithFallback = 3,
        FixedRPM = 4,
        FixedRPMWithFallback = 5,
        DefaultCPUGPUInternalTemp = 8,
        DefaultCPUGPUExternalTemp = 9,
        NotSet = 255
    }
}
