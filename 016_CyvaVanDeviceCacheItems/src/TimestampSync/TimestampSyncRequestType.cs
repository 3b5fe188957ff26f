/*
 * Gives the two kinds of timestamp sync request, Actualize 0 and Start 1, written as "actualize"
 * and "start".
 */
namespace CyvaVan.DeviceCache.Items.TimestampSync
{
#pragma warning disable 1591

    public enum TimestampSyncRequestType
    {
        [System.Runtime.Serialization.EnumMember(Value = "actualize")] Actualize,
        [System.Runtime.Serialization.EnumMember(Value = "start")] Start,
    }

#pragma warning restore 1591
}
