/*
 * Specialises the pro-device view model for Barbuda. The constructor passes everything to the base
 * and then sets the title string and the sensor name prefix "CP".
 */
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Core.ViewModels.BarbudaAntigua.Barbuda
{
    public sealed class BarbudaDeviceViewModel : ProDevices.ProDeviceDeviceViewModel
    {
        public BarbudaDeviceViewModel(DeviceInstance instance, IAppCommonServices appCommonServices, SensorViewModelFactory factory) : base(instance, appCommonServices, factory)
        {
            Title = "Barbuda.Title";
            DeviceNameForSensorPrefix = "CP";
        }
    }
}
