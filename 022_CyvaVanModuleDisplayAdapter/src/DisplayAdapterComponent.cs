using System.Collections.Generic;
using System.Threading.Tasks;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Module.DisplayAdapter.Amd;

namespace CyvaVan.Module.DisplayAdapter
{
    /// <summary>
    /// Reads the display adapters of every vendor library this process can use directly.
    /// </summary>
    public class DisplayAdapterComponent : IDisplayAdapterComponent
    {
        private readonly List<IDisplayAdapterComponent> vendorComponents = new List<IDisplayAdapterComponent>
        {
            new AmdDisplayAdapterComponent()
        };

        public async Task Accept(ISensorVisitor visitor)
        {
            foreach (var component in vendorComponents)
            {
                await component.Accept(visitor);
            }
        }
    }
}
