/*
 * Bootloader-mode view model built on the pro-fan bootloader base. It passes the instance and
 * services through and clears the title to an empty string.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.ProDevices;

namespace CyvaVan.Core.ViewModels.BarbudaAntigua.Jotun
{
    public class JotunBootloaderDeviceViewModel : BaseProFanBootloaderDeviceViewModel
    {
        public JotunBootloaderDeviceViewModel(DeviceInstance instance, IAppCommonServices services)
            : base(instance, services)
        {
            this.Title = string.Empty;
        }
    }
}
