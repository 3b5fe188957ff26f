namespace CyvaVan.Module.ProDevices.Lightsabers
{
    using CyvaVan.Module.ProDevices.Common;

    /// <summary>
    /// A running Lightsabers controller.
    /// </summary>
    internal interface ILightsabersDevice : IProDevice
    {
    }
}
