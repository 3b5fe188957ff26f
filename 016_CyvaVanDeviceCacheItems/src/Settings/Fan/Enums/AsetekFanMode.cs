namespace CyvaVan.DeviceCache.Items.Settings.Fan.Enums
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Fan modes serialized through EnumMember, with Default = 0 through Max = 6. Performance
    /// serializes as "perfomance", so changing that string changes what is written and read.
    /// </summary>
    public enum AsetekFanMode
    {
        [EnumMember(Value = "default")]
        Default,                
        [EnumMember(Value = "quiet")]
        Quiet,                  
        [EnumMember(Value = "balanced")]
        Balanced,               
        [EnumMember(Value = "perfomance")]
        Performance,            
        [EnumMember(Value = "custom")]
        Custom,                 
        [EnumMember(Value = "fixed")]
        Fixed,
        [EnumMember(Value = "max")]
        Max
    }
}
