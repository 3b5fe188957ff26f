using CyvaVan.DeviceCache.Items.Firmware;

namespace CyvaVan.LinkService.Request
{
	/// <summary>
	/// Sends a firmware update's progress under the given method name.
	/// </summary>
	public class FirmwareUpdateProgressRequest : BaseRequest<FirmwareUpdateProgress>
	{
		public FirmwareUpdateProgressRequest(string methodName, FirmwareUpdateProgress value)
		{
			MethodName = methodName;
			Params = value;
		}
	}
}
