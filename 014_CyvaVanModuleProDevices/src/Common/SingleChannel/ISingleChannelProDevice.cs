namespace CyvaVan.Module.ProDevices.Common.SingleChannel
{
    /// <summary>
    /// A Pro device with a single LED strip.
    /// </summary>
    internal interface ISingleChannelProDevice : IProDevice
    {
    }
}
