/*
 * Says what is attached to a Pro device LED channel; Disconnected is 0 and therefore the default,
 * followed by SpFan 1 and NonSpFan 2.
 */
namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{
#pragma warning disable 1591

    public enum ProDeviceLedChannelType
    {
        [System.Runtime.Serialization.EnumMember(Value = "disconnected")] Disconnected,
        [System.Runtime.Serialization.EnumMember(Value = "sp-fan")] SpFan,
        [System.Runtime.Serialization.EnumMember(Value = "non-sp-fan")] NonSpFan,
    }

#pragma warning restore 1591
}
