namespace CyvaVan.Module.ProDevices.SpecOmega
{
    using CyvaVan.Module.ProDevices.Common;

    /// <summary>
    /// A running SpecOmega controller.
    /// </summary>
    internal interface ISpecOmegaDevice : IProDevice
    {
    }
}
