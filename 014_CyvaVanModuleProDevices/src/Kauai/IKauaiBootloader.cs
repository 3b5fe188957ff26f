namespace CyvaVan.Module.ProDevices.Kauai
{
    using CyvaVan.Module.ProDevices.Common;

    /// <summary>
    /// A Kauai controller in its bootloader, found under the bootloader product id.
    /// </summary>
    internal interface IKauaiBootloader : IProBootloader
    {
    }
}
