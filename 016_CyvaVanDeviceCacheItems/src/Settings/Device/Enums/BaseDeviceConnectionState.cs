namespace CyvaVan.DeviceCache.Items.Settings.Device.Enums
{
    /// <summary>
    /// Connection state stored as a byte, with explicit values Connected = 0 and Diconnected = 1.
    /// </summary>
    public enum BaseDeviceConnectionState : byte
    {
        Connected = 0,
        Diconnected = 1
    }
}
