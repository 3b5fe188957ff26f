/*
 * Lists the lighting modes for a Pro device LED group, numbered from RainbowWave 0 to SuperX 11 in
 * declaration order. Each member carries the text form that a serializer honouring EnumMember
 * uses.
 */
namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{

#pragma warning disable 1591

    public enum ProDeviceLedGroupMode
    {
        [System.Runtime.Serialization.EnumMember(Value = "rainbow-wave")] RainbowWave,
        [System.Runtime.Serialization.EnumMember(Value = "color-shift")] ColorShift,
        [System.Runtime.Serialization.EnumMember(Value = "color-pulse")] ColorPulse,
        [System.Runtime.Serialization.EnumMember(Value = "color-wave")] ColorWave,
        /// <summary>
        /// Static is 4 here but 16 in DramRgbLedProEffectType, so modes must be converted between
        /// the enums by name or text, not by number.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "static")] Static,
        [System.Runtime.Serialization.EnumMember(Value = "temperature")] Temperature,
        [System.Runtime.Serialization.EnumMember(Value = "visor")] Visor,
        [System.Runtime.Serialization.EnumMember(Value = "marquee")] Marquee,
        [System.Runtime.Serialization.EnumMember(Value = "strobing")] Strobing,
        [System.Runtime.Serialization.EnumMember(Value = "sequential")] Sequential,
        [System.Runtime.Serialization.EnumMember(Value = "rainbow")] Rainbow,
        [System.Runtime.Serialization.EnumMember(Value = "super-x")] SuperX,
    }

#pragma warning restore 1591
}
