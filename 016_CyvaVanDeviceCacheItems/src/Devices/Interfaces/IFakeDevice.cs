namespace CyvaVan.DeviceCache.Items.Devices.Interfaces
{
    /// <summary>
    /// A software device of the service itself (no hardware behind it); the cache keeps it but
    /// leaves it out of the device list it gives to clients.
    /// </summary>
    public interface IFakeDevice
    {
    }
}
