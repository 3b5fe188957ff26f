/*
 * Holds two single-LED modes for DRAM; Static is 0, so it is also the enum's default value.
 */
namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{
#pragma warning disable 1591

    public enum DramSingleLedMode
    {
        [System.Runtime.Serialization.EnumMember(Value = "static")] Static,
        [System.Runtime.Serialization.EnumMember(Value = "default")] Default,
    }

#pragma warning restore 1591
}
