namespace CyvaVan.DeviceCache.Items.Settings.Fan.Enums
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Fan modes with explicit even values from 2 to 14, so a number such as 3 has no named member.
    /// </summary>
    public enum CoolitFanMode
    {
        [EnumMember(Value = "fixed-percentage")]
        FixedPwm = 2,
        [EnumMember(Value = "fixed-rpm")]
        FixedRpm = 4,
        [EnumMember(Value = "default")]
        Default = 6,
        [EnumMember(Value = "quiet")]
        Quiet = 8,
        [EnumMember(Value = "balanced")]
        Balanced = 10,
        [EnumMember(Value = "perfomance")]
        Performance = 12,
        [EnumMember(Value = "custom")]
        Custom = 14,
        /// <summary>
        /// Breaks the even pattern at 15 and serializes as "max".
        /// </summary>
        [EnumMember(Value = "max")]
        FanModeMax = 15,
    }
}
