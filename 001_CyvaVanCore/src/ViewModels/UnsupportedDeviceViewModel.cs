/*
 * View model whose DeviceName reads P(pid),V(vid),S(serial) from the device instance and whose
 * Title is always "Unsupported".
 */
using CyvaVan.Core.Services;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Core.ViewModels
{
	public class UnsupportedDeviceViewModel : DeviceViewModelBase
	{
		public UnsupportedDeviceViewModel(DeviceInstance instance, IAppCommonServices serv) :
			base(instance, serv)
		{
			DeviceName = string.Format("P({0}),V({1}),S({2})", instance.DeviceTypeInfo.Pid, instance.DeviceTypeInfo.Vid, instance.SerialNumber);
		}

		public override string Title
		{
			get { return "Unsupported"; }
			// Assignments are ignored, so Title stays fixed.
			set { }
		}

		public override string ToString()
		{
			return DeviceName;
		}
	}
}
