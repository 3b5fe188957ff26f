namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{
    using System.Runtime.Serialization;

    /// <summary>
    /// DRAM RGB LED modes, Static = 0 through Rainbow = 3, serialized in kebab case.
    /// </summary>
    public enum DramRgbLedMode
    {
        [EnumMember(Value = "static")]
        Static,             
        [EnumMember(Value = "color-pulse")]
        ColorPulse,         
        [EnumMember(Value = "color-shift")]
        ColorShift,         
        [EnumMember(Value = "rainbow")]
        Rainbow
    }
}
