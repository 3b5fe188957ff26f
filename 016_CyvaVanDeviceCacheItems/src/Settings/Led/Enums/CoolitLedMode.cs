namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{
    using System.Runtime.Serialization;

    /// <summary>
    /// LED modes with explicit values 0 to 3, so their numbers stay fixed if the members are
    /// reordered.
    /// </summary>
    public enum CoolitLedMode
    {
        [EnumMember(Value = "static")]
        Static = 0,
        [EnumMember(Value = "two-colors")]
        TwoColors = 1,
        [EnumMember(Value = "four-colors")]
        FourColors = 2,
        [EnumMember(Value = "temperature")]
        Temperature = 3
    }
}
