using System.Threading.Tasks;
using CyvaVan.Common.Shared.Communication;

namespace CyvaVan.Module.Common
{
    /// <summary>
    /// A device component that only reports: Accept hands the visitor to the component's own pass.
    /// </summary>
    public abstract class BaseComponent : IDeviceComponent
    {
        public Task Accept(ISensorVisitor visitor)
        {
            return InternalAccept(visitor);
        }

        protected abstract Task InternalAccept(ISensorVisitor visitor);
    }
}
