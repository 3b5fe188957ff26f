namespace CyvaVan.Module.ProDevices.Barbuda
{
    using CyvaVan.Module.ProDevices.Common;

    /// <summary>
    /// A Barbuda controller in its bootloader, found under the bootloader product id.
    /// </summary>
    internal interface IBarbudaBootloader : IProBootloader
    {
    }
}
