/*
 * Gives Barbuda devices in bootloader mode a view model that reuses the shared bootloader
 * behaviour and shows an empty title.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.ProDevices;

namespace CyvaVan.Core.ViewModels.BarbudaAntigua.Barbuda
{
  public class BarbudaBootloaderDeviceViewModel : BaseProFanBootloaderDeviceViewModel
  {
    public BarbudaBootloaderDeviceViewModel(DeviceInstance instance, IAppCommonServices services) : base(instance, services)
    {
      this.Title = string.Empty;
    }
  }
}
