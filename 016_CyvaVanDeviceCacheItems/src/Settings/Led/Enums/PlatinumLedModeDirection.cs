/*
 * Stores the Platinum LED animation direction in one byte, with Forward as 0x00 and Backward as
 * 0x01.
 */
namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{
#pragma warning disable 1591

    public enum PlatinumLedModeDirection : byte
    {
        [System.Runtime.Serialization.EnumMember(Value = "forward")] Forward = 0x00,
        [System.Runtime.Serialization.EnumMember(Value = "backward")] Backward = 0x01,
    }

#pragma warning restore 1591
}
