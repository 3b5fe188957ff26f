/*
 * Revenant devices in bootloader mode reuse the base pro-fan bootloader view model unchanged,
 * except that Title is cleared to an empty string after the base constructor runs.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Core.Services;

namespace CyvaVan.Core.ViewModels.ProDevices.Revenant
{
    public class RevenantBootloaderDeviceViewModel : BaseProFanBootloaderDeviceViewModel
    {
        public RevenantBootloaderDeviceViewModel(
            DeviceInstance instance,
            IAppCommonServices services
        )
            : base(instance, services)
        {
            Title = string.Empty;
        }
    }
}
