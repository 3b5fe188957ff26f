/*
 * Reply whose result maps string keys to lists of sensors; it is created with no error.
 */
using System.Collections.Generic;

using CyvaVan.DeviceCache.Items.Sensors;

namespace CyvaVan.LinkService.Responses
{
	class GetSensorsResponse : BaseResponse<Dictionary<string, List<BaseSensor>>>
	{
		internal GetSensorsResponse(int requestNumber)
			: base(requestNumber)
		{
		}
	}
}
