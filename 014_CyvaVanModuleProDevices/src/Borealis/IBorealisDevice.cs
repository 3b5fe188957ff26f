namespace CyvaVan.Module.ProDevices.Borealis
{
    using CyvaVan.Module.ProDevices.Common;

    /// <summary>
    /// A running Borealis controller.
    /// </summary>
    internal interface IBorealisDevice : IProDevice
    {
    }
}
