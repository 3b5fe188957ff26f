/*
 * Byte rail index: Voltage12V is 0, Voltage5V 1 and Voltage3V 2.
 */
namespace CyvaVan.Common.DevicesDefinitions.ProDevices.Enums
{
	public enum ProDeviceVoltageIndexType : byte
	{
		Voltage12V,
		Voltage5V,
		Voltage3V
	}
}
