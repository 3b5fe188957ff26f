namespace CyvaVan.Module.ProDevices.Borealis
{
    using CyvaVan.Module.ProDevices.Common;

    /// <summary>
    /// A Borealis controller in its bootloader, found under the bootloader product id.
    /// </summary>
    internal interface IBorealisBootloader : IProBootloader
    {
    }
}
