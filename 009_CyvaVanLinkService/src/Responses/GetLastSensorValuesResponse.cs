/*
 * Reply whose result maps string keys to lists of values; it is created with no error set.
 */
using System.Collections.Generic;

namespace CyvaVan.LinkService.Responses
{
	class GetLastSensorValuesResponse : BaseResponse<Dictionary<string, List<object>>>
	{
		internal GetLastSensorValuesResponse(int requestNumber)
			: base(requestNumber)
		{
		}
	}
}
