/*
 * Gives rail mode as single or multi, with explicit values 0 and 1, so the numbers do not change
 * if the members are reordered.
 */
namespace CyvaVan.DeviceCache.Items.Values
{
#pragma warning disable 1591

    public enum RailModeValue
    {
        [System.Runtime.Serialization.EnumMember(Value = "single-rail")] SingleRail = 0,
        [System.Runtime.Serialization.EnumMember(Value = "multi-rail")] MultiRail = 1,
    }

#pragma warning restore 1591
}
