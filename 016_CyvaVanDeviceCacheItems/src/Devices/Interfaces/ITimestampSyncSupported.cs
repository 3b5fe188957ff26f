/*
 * Capability contract that takes a timestamp as a long.
 */
namespace CyvaVan.DeviceCache.Items.Devices.Interfaces
{
    public interface ITimestampSyncSupported
    {
        void TimestampSync(long timestamp);
    }
}
