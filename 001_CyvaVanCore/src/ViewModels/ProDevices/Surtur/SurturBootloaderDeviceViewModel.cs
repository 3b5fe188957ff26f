/*
 * View model for a Surtur device in bootloader mode. It adds nothing to its base except a blank
 * title.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Core.Services;

namespace CyvaVan.Core.ViewModels.ProDevices.Surtur
{
	public class SurturBootloaderDeviceViewModel : BaseProFanBootloaderDeviceViewModel
	{
		public SurturBootloaderDeviceViewModel(DeviceInstance instance, IAppCommonServices services) : base(instance, services)
		{
			Title = string.Empty;
		}
	}
}
