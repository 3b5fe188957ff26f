/*
 * Request that sends an autodetect result as its parameters, under a method name chosen by the
 * caller.
 */
using CyvaVan.DeviceCache.Items.Values;
using Newtonsoft.Json;

namespace CyvaVan.LinkService.Request
{
	public class AutodetectResultRequest : BaseRequest<AutodetectResultInfo>
	{
		public AutodetectResultRequest(string methodName, AutodetectResultInfo value)
		{
			MethodName = methodName;
			Params = value;
		}
	}
}
