/*
 * Reply whose result maps string keys to single values; it starts without an error.
 */
using System.Collections.Generic;

namespace CyvaVan.LinkService.Responses
{
	class GetSensorValuesResponse : BaseResponse<Dictionary<string, object>>
	{
		internal GetSensorValuesResponse(int requestNumber)
			: base(requestNumber) 
		{
		}
	}
}
