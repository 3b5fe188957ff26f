/*
 * Backward is 0 and Forward is 1, the opposite of PlatinumLedModeDirection, so raw numbers cannot
 * be copied between the two enums.
 */
namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{
#pragma warning disable 1591

    public enum ProDeviceLedGroupDirection
    {
        [System.Runtime.Serialization.EnumMember(Value = "backward")] Backward,
        [System.Runtime.Serialization.EnumMember(Value = "forward")] Forward
    }

#pragma warning restore 1591
}
