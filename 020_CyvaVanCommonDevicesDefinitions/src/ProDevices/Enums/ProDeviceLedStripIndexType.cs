/*
 * Byte index for two strips: Index0 and Index1 equal 0 and 1.
 */
namespace CyvaVan.Common.DevicesDefinitions.ProDevices.Enums
{
	public enum ProDeviceLedStripIndexType : byte
	{
		Index0,
	    Index1
	}
}
