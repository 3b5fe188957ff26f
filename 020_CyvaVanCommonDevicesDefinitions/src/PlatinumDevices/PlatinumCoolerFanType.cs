/*
 * Fan kinds with None at zero, then ML, HD and LL.
 */
namespace CyvaVan.Common.DevicesDefinitions.PlatinumDevices
{
	public enum PlatinumCoolerFanType
	{
		None,
		ML,
		HD,
		LL
	}
}
