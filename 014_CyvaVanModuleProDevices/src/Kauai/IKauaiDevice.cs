namespace CyvaVan.Module.ProDevices.Kauai
{
    using CyvaVan.Module.ProDevices.Common;

    /// <summary>
    /// A running Kauai controller.
    /// </summary>
    internal interface IKauaiDevice : IProDevice
    {
    }
}
