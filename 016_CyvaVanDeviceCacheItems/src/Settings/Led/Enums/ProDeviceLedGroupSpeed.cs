/*
 * Speeds run Fast 0, Middle 1 and Slow 2, the reverse of PlatinumLedModeSpeed's order, and the
 * middle speed is written "middle".
 */
namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{
#pragma warning disable 1591

    public enum ProDeviceLedGroupSpeed
    {
        [System.Runtime.Serialization.EnumMember(Value = "fast")] Fast,
        [System.Runtime.Serialization.EnumMember(Value = "middle")] Middle,
        [System.Runtime.Serialization.EnumMember(Value = "slow")] Slow,
    }

#pragma warning restore 1591
}
