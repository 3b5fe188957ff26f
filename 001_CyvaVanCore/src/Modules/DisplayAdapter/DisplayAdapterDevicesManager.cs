/*
 * Keeps the IModule passed to the constructor in the read-only mModule field for the manager's
 * lifetime.
 */
using CyvaVan.Common.DevicesDefinitions.DisplayAdapter;
using CyvaVan.Common.DevicesDefinitions.DisplayAdapter.Data;
using CyvaVan.Common.PluginFramework.Interfaces;


namespace CyvaVan.Core.Modules.DisplayAdapter
{
	public class DisplayAdapterDevicesManager
	{
		private readonly IModule mModule;

		public DisplayAdapterDevicesManager(IModule module)
		{
			mModule = module;
		}
	}
}
