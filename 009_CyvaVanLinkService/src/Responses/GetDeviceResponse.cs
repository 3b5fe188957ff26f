/*
 * Reply whose result is a list of devices; it starts with no error and no result.
 */
using System.Collections.Generic;

using CyvaVan.DeviceCache.Items.Devices;

namespace CyvaVan.LinkService.Responses
{
	class GetDeviceResponse : BaseResponse<List<BaseDevice>>
	{
		internal GetDeviceResponse(int requestNumber)
			: base(requestNumber)
		{
		}
	}
}
