namespace CyvaVan.DeviceCache.Items.Settings.Fan.Enums
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Fan modes with the fixed modes listed first: FixedPwm = 0, FixedRpm = 1, Default = 2 and Max
    /// = 7. FixedPwm serializes as "fixed-percentage".
    /// </summary>
    public enum BarbudaFanMode
    {
        [EnumMember(Value = "fixed-percentage")]
        FixedPwm,                   
        [EnumMember(Value = "fixed-rpm")]
        FixedRpm,                   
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
        [EnumMember(Value = "max")]
        Max
    }
}
