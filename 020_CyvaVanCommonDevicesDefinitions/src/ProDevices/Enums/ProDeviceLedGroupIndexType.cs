/*
 * Logo and IoPanel take the negative values -2 and -1, so they never overlap the numbered groups 0
 * to 5.
 */
namespace CyvaVan.Common.DevicesDefinitions.ProDevices.Enums
{
	public enum ProDeviceLedGroupIndexType
	{
		Logo      = -2,
		IoPanel   = -1,

		Index0    = 0,
		Index1    = 1,
		Index2    = 2,
		Index3    = 3,
		Index4    = 4,
		Index5    = 5
	}
}
