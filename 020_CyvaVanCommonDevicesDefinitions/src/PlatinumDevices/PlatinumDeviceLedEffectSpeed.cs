/*
 * Byte-sized speed levels: Slow is 0, Medium 1 and Fast 2.
 */
namespace CyvaVan.Common.DevicesDefinitions.PlatinumDevices
{
	public enum PlatinumDeviceLedEffectSpeed : byte
	{
		Slow,
		Medium,
		Fast
	}
}
