/*
 * Lists the effects a DRAM RGB LED can be set to. Each member's EnumMember value is the text that
 * a serializer honouring that attribute writes and reads instead of the member name. Numbering
 * runs from 0 in declaration order except where a value is set explicitly.
 */
namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{
#pragma warning disable 1591

    public enum DramRgbLedProEffectType
    {
        [System.Runtime.Serialization.EnumMember(Value = "color-shift")] ColorShift,
        [System.Runtime.Serialization.EnumMember(Value = "color-pulse")] ColorPulse,
        [System.Runtime.Serialization.EnumMember(Value = "spiral-rainbow")] SpiralRainbow,
        [System.Runtime.Serialization.EnumMember(Value = "rainbow-wave")] RainbowWave,
        [System.Runtime.Serialization.EnumMember(Value = "color-wave")] ColorWave,
        [System.Runtime.Serialization.EnumMember(Value = "visor")] Visor,
        [System.Runtime.Serialization.EnumMember(Value = "rain")] Rain,
        [System.Runtime.Serialization.EnumMember(Value = "marquee")] Marquee,
        [System.Runtime.Serialization.EnumMember(Value = "rainbow")] Rainbow,
        [System.Runtime.Serialization.EnumMember(Value = "sequential")] Sequential,
        /// <summary>
        /// Type is fixed at 11, so no member has 10, and the members after it run Stack 12,
        /// InsideOut 13, Water 14, Visualizer 15 and Static 16.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "type")] Type = 11,
        [System.Runtime.Serialization.EnumMember(Value = "stack")] Stack,
        [System.Runtime.Serialization.EnumMember(Value = "inside-out")] InsideOut,
        [System.Runtime.Serialization.EnumMember(Value = "water")] Water,
        [System.Runtime.Serialization.EnumMember(Value = "visualizer")] Visualizer,
        [System.Runtime.Serialization.EnumMember(Value = "static")] Static,
        /// <summary>
        /// Temperature is set to 0xFF (255) instead of continuing at 17.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "temperature")] Temperature = 0xFF,
    }

#pragma warning restore 1591
}
