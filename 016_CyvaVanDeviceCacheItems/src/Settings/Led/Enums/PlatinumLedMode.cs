/*
 * Lists the lighting modes for a Platinum LED, each mapped through EnumMember to the text form
 * used when the setting is serialized.
 */
namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{
#pragma warning disable 1591

    public enum PlatinumLedMode
    {
        /// <summary>
        /// Numbering starts at 1, so the values run from StaticColor 1 to CujoDefault 17 and no
        /// member has 0; a field of this type left at its default of 0 matches no named mode.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "static")] StaticColor = 1,
        [System.Runtime.Serialization.EnumMember(Value = "arc")] Arc,
        [System.Runtime.Serialization.EnumMember(Value = "blink")] Blink,
        [System.Runtime.Serialization.EnumMember(Value = "clock")] Clock,
        [System.Runtime.Serialization.EnumMember(Value = "color-pulse")] ColorPulse,
        [System.Runtime.Serialization.EnumMember(Value = "color-shift")] ColorShift,
        [System.Runtime.Serialization.EnumMember(Value = "color-warp")] ColorWarp,
        [System.Runtime.Serialization.EnumMember(Value = "color-wave")] ColorWave,
        [System.Runtime.Serialization.EnumMember(Value = "heartbeat")] Heartbeat,
        [System.Runtime.Serialization.EnumMember(Value = "marquee")] Marquee,
        [System.Runtime.Serialization.EnumMember(Value = "rainbow")] Rainbow,
        [System.Runtime.Serialization.EnumMember(Value = "rainbow-wave")] RainbowWave,
        /// <summary>
        /// Reactive is serialized as "temperature" rather than under its own name, so code that
        /// maps between text and members must go through the EnumMember value.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "temperature")] Reactive,
        [System.Runtime.Serialization.EnumMember(Value = "spiral-rainbow")] SpiralRainbow,
        [System.Runtime.Serialization.EnumMember(Value = "visor")] Visor,
        [System.Runtime.Serialization.EnumMember(Value = "rain")] Rain,
        [System.Runtime.Serialization.EnumMember(Value = "cujo-default")] CujoDefault,
    }

#pragma warning restore 1591
}
