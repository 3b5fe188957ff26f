/*
 * Byte-sized direction, with Forward at zero and Backward at one.
 */
namespace CyvaVan.Common.DevicesDefinitions.PlatinumDevices
{
	public enum PlatinumDeviceLedEffectDirection : byte
	{
		Forward,
		Backward
	}
}
