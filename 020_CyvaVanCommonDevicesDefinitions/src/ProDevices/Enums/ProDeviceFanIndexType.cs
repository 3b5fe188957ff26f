/*
 * Byte index for six fan positions: Index0 to Index5 equal 0 to 5.
 */
namespace CyvaVan.Common.DevicesDefinitions.ProDevices.Enums
{
	public enum ProDeviceFanIndexType : byte
	{
		Index0,
		Index1,
		Index2,
		Index3,
		Index4,
		Index5
	}
}
