namespace CyvaVan.Module.ProDevices.Lightsabers
{
    using CyvaVan.Module.ProDevices.Common;

    /// <summary>
    /// A Lightsabers controller in its bootloader, found under the bootloader product id.
    /// </summary>
    internal interface ILightsabersBootloader : IProBootloader
    {
    }
}
