/*
 * Byte index: probes 0 to 3, plus External set to 0xFF, the largest byte value.
 */
namespace CyvaVan.Common.DevicesDefinitions.ProDevices.Enums
{
	public enum ProDeviceTempIndexType : byte
	{
		Index0,
		Index1,
		Index2,
		Index3,

		External = 0xFF,
	}
}
