namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{
    using System.Runtime.Serialization;

    /// <summary>
    /// DRAM LED sync delay, None = 0 through Long = 3, serialized in lowercase.
    /// </summary>
    public enum DramLedSyncDelay
    {
        [EnumMember(Value = "none")]
        None,
        [EnumMember(Value = "short")]
        Short,
        [EnumMember(Value = "medium")]
        Medium,
        [EnumMember(Value = "long")]
        Long
    }
}
