/*
 * Updates a Crystal device through the shared base, with the device as the target and no
 * bootloader. Its LED device is matched by serial number, banned at the base's ban step and
 * released only after the bootloader clean-up.
 */
namespace CyvaVan.Core.Services.Update.Devices
{
  using System.Linq;
  using CyvaVan.Core.ViewModels;
  using CyvaVan.Core.ViewModels.ProDevices.Crystal;
  using System;
  using System.Threading;

  /// <summary>
  /// The update strategy for Crystal. Contains a strategy of updates and reactions to failure
  /// </summary>
  public sealed class CrystalUpdateStrategy : BarbudaAntiguaUpdateStrategyBase<CrystalDeviceViewModel, CrystalBootloaderDeviceViewModel>
  {
    /// <summary>
    /// Null when the pool holds no Crystal LED device with the same serial number. The ban step
    /// then bans nothing extra.
    /// </summary>
    private readonly CrystalLedDeviceViewModel crystalLed;

    public CrystalUpdateStrategy(
      DeviceViewModelsPool devicesPool,
      IFirmwareUpdateable device,
      Action<DeviceUpdateStatus> deviceUpdateStatusCallback,
      Action<int> progressCallback,
      CancellationToken cancellationToken)
      : base(devicesPool,
        device as CrystalDeviceViewModel,
        null,
        deviceUpdateStatusCallback,
        progressCallback,
        cancellationToken)
    {
      // The match is made once and reads the device's InstanceKey, so the device must be a
      // CrystalDeviceViewModel.
      crystalLed = DevicesPool.Devices.OfType<CrystalLedDeviceViewModel>().FirstOrDefault(barLed => barLed.InstanceKey.SerialNumber == this.Crystal.InstanceKey.SerialNumber);
    }

    private CrystalDeviceViewModel Crystal
    {
      get
      {
        return this.Device;
      }
    }

    protected override void BanAdditionalDevices()
    {
      if (this.crystalLed != null)
      {
        this.DevicesPool.BanDevice(this.crystalLed);
      }
    }

    protected override void CleanUpBootloaderAfterUpdate(CrystalBootloaderDeviceViewModel bootloader)
    {
      base.CleanUpBootloaderAfterUpdate(bootloader);

      // This comes after the base clean-up, so the LED device stays banned until the bootloader
      // has been handled.
      this.DevicesPool.RemoveFromBanDevice(this.crystalLed);
    }
  }
}
