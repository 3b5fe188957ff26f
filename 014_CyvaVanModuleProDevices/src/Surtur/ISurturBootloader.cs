namespace CyvaVan.Module.ProDevices.Surtur
{
    using CyvaVan.Module.ProDevices.Common;

    /// <summary>
    /// A Surtur controller in its bootloader, found under the bootloader product id.
    /// </summary>
    internal interface ISurturBootloader : IProBootloader
    {
    }
}
