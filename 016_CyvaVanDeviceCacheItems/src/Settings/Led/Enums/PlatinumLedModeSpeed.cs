/*
 * Holds three Platinum LED speeds, numbered Slow 0, Medium 1 and Fast 2 and written as their
 * lowercase names.
 */
namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{
#pragma warning disable 1591

    public enum PlatinumLedModeSpeed
    {
        [System.Runtime.Serialization.EnumMember(Value = "slow")] Slow,
        [System.Runtime.Serialization.EnumMember(Value = "medium")] Medium,
        [System.Runtime.Serialization.EnumMember(Value = "fast")] Fast,
    }


#pragma warning restore 1591
}
