namespace CyvaVan.Module.ProDevices.Antigua
{
    using CyvaVan.Module.ProDevices.Common;

    /// <summary>
    /// A running Antigua controller.
    /// </summary>
    internal interface IAntiguaDevice : IProDevice
    {
    }
}
