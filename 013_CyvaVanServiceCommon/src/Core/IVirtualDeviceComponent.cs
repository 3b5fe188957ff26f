namespace CyvaVan.Service.Common.Core
{
    using CyvaVan.Common.Shared.Communication;

    /// <summary>
    /// The component that feeds the service's own virtual device on every pass.
    /// </summary>
    public interface IVirtualDeviceComponent : IDeviceComponent
    {
    }
}
