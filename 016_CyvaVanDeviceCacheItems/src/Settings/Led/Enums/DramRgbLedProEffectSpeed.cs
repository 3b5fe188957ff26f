namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Three DRAM RGB pro effect speeds, Slow = 0 through Fast = 2.
    /// </summary>
    public enum DramRgbLedProEffectSpeed
    {
        [EnumMember(Value = "slow")]
        Slow,
        [EnumMember(Value = "medium")]
        Medium,
        [EnumMember(Value = "fast")]
        Fast
    }
}
