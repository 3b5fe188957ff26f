/*
 * Byte status: Normal is 0, PumpFail 1, TermistorFail 2 and PumpAndTermistorFail 3.
 */
namespace CyvaVan.Common.DevicesDefinitions.PlatinumDevices
{
	public enum PlatinumDeviceGPUStatus : byte
	{
		Normal,
		PumpFail,
		TermistorFail,
		PumpAndTermistorFail
	}
}
