namespace CyvaVan.Module.ProDevices.Snark
{
    using CyvaVan.Module.ProDevices.Common;

    /// <summary>
    /// A running Snark controller.
    /// </summary>
    internal interface ISnarkDevice : IProDevice
    {
    }
}
