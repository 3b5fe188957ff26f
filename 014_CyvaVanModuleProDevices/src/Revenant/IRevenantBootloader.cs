namespace CyvaVan.Module.ProDevices.Revenant
{
    using CyvaVan.Module.ProDevices.Common;

    /// <summary>
    /// A Revenant controller in its bootloader, found under the bootloader product id.
    /// </summary>
    internal interface IRevenantBootloader : IProBootloader
    {
    }
}
