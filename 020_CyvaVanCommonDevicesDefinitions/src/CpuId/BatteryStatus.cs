/*
 * Byte-sized state: WorkOnAc is 0, WorkOnBattery 1 and Charging 2.
 */
namespace CyvaVan.Common.DevicesDefinitions.CpuId
{
	public enum BatteryStatus : byte
	{
		WorkOnAc,
		WorkOnBattery,
		Charging
	}
}
