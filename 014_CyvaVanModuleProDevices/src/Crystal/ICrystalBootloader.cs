namespace CyvaVan.Module.ProDevices.Crystal
{
    using CyvaVan.Module.ProDevices.Common;

    /// <summary>
    /// A Crystal controller in its bootloader, found under the bootloader product id.
    /// </summary>
    internal interface ICrystalBootloader : IProBootloader
    {
    }
}
