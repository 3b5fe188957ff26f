using CyvaVan.Common.Shared.Communication;

namespace CyvaVan.Module.DisplayAdapter
{
    /// <summary>
    /// A component that reads display adapters through one vendor's library.
    /// </summary>
    public interface IDisplayAdapterComponent : IDeviceComponent
    {
    }
}
