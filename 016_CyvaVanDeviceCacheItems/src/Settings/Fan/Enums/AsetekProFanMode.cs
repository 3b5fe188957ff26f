namespace CyvaVan.DeviceCache.Items.Settings.Fan.Enums
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Pro variant of the fan modes, with separate fixed-percentage and fixed-rpm modes. Its
    /// ordinals differ from AsetekFanMode: Quiet is 2 here but 1 there, and Max is 8 rather than 6,
    /// so values cannot be cast between the two enums.
    /// </summary>
    public enum AsetekProFanMode
    {
        [EnumMember(Value = "default")]
        Default,                    
        [EnumMember(Value = "zero-rpm")]
        ZeroRpm,
        [EnumMember(Value = "quiet")]
        Quiet,                      
        [EnumMember(Value = "balanced")]
        Balanced,                   
        [EnumMember(Value = "perfomance")]
        Performance,                
        [EnumMember(Value = "custom")]
        Custom,                     
        [EnumMember(Value = "fixed-percentage")]
        FixedPercentage,
        [EnumMember(Value = "fixed-rpm")]
        FixedRpm,                   
        [EnumMember(Value = "max")]
        Max
    }
}
