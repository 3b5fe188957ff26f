/*
 * Bootloader-mode view model built on the pro-fan bootloader base. It passes the instance and
 * services through and sets the title to an empty string.
 */
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Core.ViewModels.ProDevices.Crystal
{
    public class CrystalBootloaderDeviceViewModel : BaseProFanBootloaderDeviceViewModel
    {
        public CrystalBootloaderDeviceViewModel(DeviceInstance instance, IAppCommonServices services)
            : base(instance, services)
        {
            this.Title = string.Empty;
        }
    }
}
