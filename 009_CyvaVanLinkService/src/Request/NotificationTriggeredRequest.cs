/*
 * Request that sends a notification-triggered info object as its parameters, under a method name
 * chosen by the caller.
 */
using CyvaVan.DeviceCache.Services;

namespace CyvaVan.LinkService.Request
{
	public class NotificationTriggeredRequest : BaseRequest<NotificationTriggeredInfo>
	{
		public NotificationTriggeredRequest(string methodName, NotificationTriggeredInfo value)
		{
			MethodName = methodName;
			Params = value;
		}
	}
}
