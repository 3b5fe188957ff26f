/*
 * Surtur device view model that only sets the title resource key and the prefix used in sensor
 * names. All other behaviour comes from its base.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.ProDevices.Surtur
{
	public sealed class SurturDeviceViewModel : ProDeviceDeviceViewModel
	{
		public SurturDeviceViewModel(DeviceInstance instance, IAppCommonServices appCommonServices, SensorViewModelFactory factory) : base(instance, appCommonServices, factory)
		{
			Title = "Surtur.Title";
			DeviceNameForSensorPrefix = "680X";
		}
	}
}
