/*
 * Names the two kinds of device change: added and removed.
 */
namespace CyvaVan.Common.Shared.DevicesData
{
    public enum DeviceChangeType
    {
        Added,
        Removed,
    }
}
