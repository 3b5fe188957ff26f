namespace CyvaVan.Module.ProDevices.Jotun
{
    using CyvaVan.Module.ProDevices.Common;

    /// <summary>
    /// A Jotun controller in its bootloader, found under the bootloader product id.
    /// </summary>
    internal interface IJotunBootloader : IProBootloader
    {
    }
}
