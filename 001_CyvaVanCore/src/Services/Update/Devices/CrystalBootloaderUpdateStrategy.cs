/*
 * Updates a Crystal device that is already in bootloader mode, so the base gets no main device and
 * the bootloader as its target. A device that is not a CrystalBootloaderDeviceViewModel reaches
 * the base as null through the as cast.
 */
namespace CyvaVan.Core.Services.Update.Devices
{
  using CyvaVan.Core.ViewModels;
  using CyvaVan.Core.ViewModels.ProDevices.Crystal;
  using System;
  using System.Threading;

  public sealed class CrystalBootloaderUpdateStrategy : BarbudaAntiguaUpdateStrategyBase<CrystalDeviceViewModel, CrystalBootloaderDeviceViewModel>
  {
    public CrystalBootloaderUpdateStrategy(
      DeviceViewModelsPool devicesPool,
      IFirmwareUpdateable device,
      Action<DeviceUpdateStatus> deviceUpdateStatusCallback,
      Action<int> progressCallback,
      CancellationToken cancellationToken)
      : base(devicesPool,
        null,
        device as CrystalBootloaderDeviceViewModel,
        deviceUpdateStatusCallback,
        progressCallback,
        cancellationToken)
    {
    }
  }
}
