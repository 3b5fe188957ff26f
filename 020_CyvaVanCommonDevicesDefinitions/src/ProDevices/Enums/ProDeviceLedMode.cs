/*
 * Byte LED mode: Off is 0, Preset 1 and Direct 2.
 */
namespace CyvaVan.Common.DevicesDefinitions.ProDevices.Enums
{
	public enum ProDeviceLedMode : byte
	{
		Off,
		Preset,
		Direct
	}
}
