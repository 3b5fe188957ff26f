namespace CyvaVan.DeviceCache.Items.Settings.Device.Enums
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Fan connector type for the pro fan device. Auto is 0, and the pin types serialize as "3-pin"
    /// and "4-pin".
    /// </summary>
    public enum ProFanDeviceFanType
    {
        [EnumMember(Value = "auto")]
        Auto,
        [EnumMember(Value = "3-pin")]
        ThreePin,
        [EnumMember(Value = "4-pin")]
        FourPin,
        [EnumMember(Value = "disconnected")]
        Disconnected
    }
}
