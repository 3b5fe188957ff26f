namespace CyvaVan.Module.ProDevices.Snark
{
    using CyvaVan.Module.ProDevices.Common;

    /// <summary>
    /// A Snark controller in its bootloader, found under the bootloader product id.
    /// </summary>
    internal interface ISnarkBootloader : IProBootloader
    {
    }
}
