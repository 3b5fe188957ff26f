namespace CyvaVan.Module.ProDevices.SpecOmega
{
    using CyvaVan.Module.ProDevices.Common;

    /// <summary>
    /// A SpecOmega controller in its bootloader, found under the bootloader product id.
    /// </summary>
    internal interface ISpecOmegaBootloader : IProBootloader
    {
    }
}
