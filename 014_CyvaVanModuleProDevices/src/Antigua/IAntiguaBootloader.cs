namespace CyvaVan.Module.ProDevices.Antigua
{
    using CyvaVan.Module.ProDevices.Common;

    /// <summary>
    /// A Antigua controller in its bootloader, found under the bootloader product id.
    /// </summary>
    internal interface IAntiguaBootloader : IProBootloader
    {
    }
}
