namespace CyvaVan.Module.ProDevices.Revenant
{
    using CyvaVan.Module.ProDevices.Common.FanDevice;

    /// <summary>
    /// A running Revenant controller: a Pro device with fan ports, so it also takes the full-speed command.
    /// </summary>
    internal interface IRevenantDevice : IProFanDevice
    {
    }
}
