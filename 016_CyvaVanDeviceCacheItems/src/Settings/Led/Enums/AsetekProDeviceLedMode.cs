namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{
    using System.Runtime.Serialization;

    /// <summary>
    /// LED modes for the pro device, serialized through EnumMember; Static is 0, and Temperature is
    /// the last member, at 5.
    /// </summary>
    public enum AsetekProDeviceLedMode
    {
        [EnumMember(Value = "static")]
        Static,             
        [EnumMember(Value = "blink")]
        Blink,              
        [EnumMember(Value = "color-pulse")]
        ColorPulse,         
        [EnumMember(Value = "color-shift")]
        ColorShift,         
        [EnumMember(Value = "rainbow")]
        Rainbow,
        [EnumMember(Value = "temperature")]
        Temperature
    }
}
