/*
 * View model for a Revenant device, built on ProDeviceDeviceViewModel. It sets Title to the
 * "Revenant.Title" resource key, the same key GetNames resolves, and fixes
 * DeviceNameForSensorPrefix to a constant label.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.ProDevices.Revenant
{
    public sealed class RevenantDeviceViewModel : ProDeviceDeviceViewModel
    {
        public RevenantDeviceViewModel(DeviceInstance instance, IAppCommonServices appCommonServices, SensorViewModelFactory factory)
            : base(instance, appCommonServices, factory)
        {
            Title = "Revenant.Title";
            DeviceNameForSensorPrefix = "500D SE";
        }
    }
}
