namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{
    using System.Runtime.Serialization;

    /// <summary>
    /// DRAM LED effect direction; LeftToRight is 0.
    /// </summary>
    public enum DramLedSpeedDirection
    {
        [EnumMember(Value = "left-to-right")]
        LeftToRight,
        [EnumMember(Value = "right-to-left")]
        RightToLeft
    }
}
