/*
 * Byte fan detection: Auto is 0, Forced3Pin 1, Forced4Pin 2 and Disconnected 3.
 */
namespace CyvaVan.Common.DevicesDefinitions.ProDevices.Enums
{
	public enum ProDeviceFanDetectionType : byte
	{
		Auto,
		Forced3Pin,
		Forced4Pin,
		Disconnected
	}
}
