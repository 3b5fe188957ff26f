namespace CyvaVan.Module.ProDevices.Barbuda
{
    using CyvaVan.Module.ProDevices.Common.FanDevice;

    /// <summary>
    /// A running Barbuda controller: a Pro device with fan ports, so it also takes the full-speed command.
    /// </summary>
    internal interface IBarbudaDevice : IProFanDevice
    {
    }
}
