/*
 * Byte reading kinds, numbered implicitly from FirmwareVersion at zero to Model at 13.
 */
namespace CyvaVan.Common.DevicesDefinitions.ProDevices.Enums
{
	public enum ProDeviceSensorType : byte
	{
		FirmwareVersion,
		BootloaderVersion,
		Protocol,
		LedStrip,
		LedColor,
		Temperature,
		Voltage,
		FanPower,
		FanSpeed,
		FansState,
		ConnectionState,
        TempState,
        AutodetectResult,
		Model
	}
}
