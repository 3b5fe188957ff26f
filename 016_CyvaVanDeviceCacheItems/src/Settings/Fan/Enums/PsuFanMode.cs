namespace CyvaVan.DeviceCache.Items.Settings.Fan.Enums
{
    using System.Runtime.Serialization;

    /// <summary>
    /// PSU fan modes; Fixed is 0, and the member FanModeMax serializes as "max".
    /// </summary>
    public enum PsuFanMode
    {
        [EnumMember(Value = "fixed")]
        Fixed,
        [EnumMember(Value = "default")]
        Default,
        [EnumMember(Value = "custom")]
        Custom,
        [EnumMember(Value = "max")]
        FanModeMax
    }
}
