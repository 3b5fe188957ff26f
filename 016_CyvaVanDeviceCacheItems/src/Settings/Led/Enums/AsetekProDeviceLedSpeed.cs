namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Three LED effect speeds, Slow = 0 through Fast = 2, serialized in lowercase.
    /// </summary>
    public enum AsetekProDeviceLedSpeed
    {
        [EnumMember(Value = "slow")]
        Slow,   
        [EnumMember(Value = "medium")]
        Medium,
        [EnumMember(Value = "fast")]
        Fast    
    }
}
