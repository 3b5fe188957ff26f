/*
 * Two modes with int storage: Hardware at zero and Direct at one.
 */
namespace CyvaVan.Common.DevicesDefinitions.PlatinumDevices
{
	public enum PlatinumDeviceLedControllerMode
	{
		Hardware,
		Direct
	}
}
