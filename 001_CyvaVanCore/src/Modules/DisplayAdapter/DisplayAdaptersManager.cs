/*
 * Manager built from a DisplayAdapterModule; it declares no other members.
 */
using CyvaVan.Common.DevicesDefinitions.DisplayAdapter;

namespace CyvaVan.Core.Modules.DisplayAdapter
{
	public class DisplayAdaptersManager
	{
		public DisplayAdaptersManager(DisplayAdapterModule module) { }
	}
}
