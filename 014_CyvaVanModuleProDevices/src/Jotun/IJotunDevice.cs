namespace CyvaVan.Module.ProDevices.Jotun
{
    using CyvaVan.Module.ProDevices.Common.FanDevice;

    /// <summary>
    /// A running Jotun controller: a Pro device with fan ports, so it also takes the full-speed command.
    /// </summary>
    internal interface IJotunDevice : IProFanDevice
    {
    }
}
