namespace CyvaVan.Module.PlatinumDevices.Common
{
    /// <summary>
    /// Frame selectors for PlatinumDeviceHidCommunicationHandler.WriteAndReadFrame: a request
    /// packet is sent as its first frame and answered by one response.
    /// </summary>
    internal static class PlatinumDeviceFrameFlags
    {
        public const int None = 0;
    }
}
