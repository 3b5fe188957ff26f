namespace CyvaVan.DeviceCache.Items.Settings.Fan.Enums
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Three fan modes; Default is 0 and FixedPercentage is 1.
    /// </summary>
    public enum CujoFanMode
    {
        [EnumMember(Value = "default")]
        Default,        
        [EnumMember(Value = "fixed-percentage")]
        FixedPercentage,
        [EnumMember(Value = "max")]
        Max
    }
}
