/*
 * Byte progress state: Idle is 0, Percents 1 and Error 2.
 */
namespace CyvaVan.Common.DevicesDefinitions.ProDevices.Enums
{
	public enum ProDeviceFirmwareUpdateProgressType : byte
	{
		Idle,
		Percents,
		Error,
	}
}
