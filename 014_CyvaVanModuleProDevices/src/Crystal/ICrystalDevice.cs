namespace CyvaVan.Module.ProDevices.Crystal
{
    using CyvaVan.Module.ProDevices.Common.FanDevice;

    /// <summary>
    /// A running Crystal controller: a Pro device with fan ports, so it also takes the full-speed command.
    /// </summary>
    internal interface ICrystalDevice : IProFanDevice
    {
    }
}
