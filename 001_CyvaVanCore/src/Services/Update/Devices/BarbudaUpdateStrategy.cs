/*
 * Updates a Barbuda device through the shared Barbuda/Antigua base, which gets the device as its
 * target and no bootloader. The LED device that shares the Barbuda's serial number is looked up
 * once in the pool. It is banned when the base asks for additional devices to ban, and it is taken
 * off the ban list after the base has cleaned up the bootloader.
 */
namespace CyvaVan.Core.Services.Update.Devices
{
  using System.Linq;
  using CyvaVan.Core.ViewModels;
  using CyvaVan.Core.ViewModels.BarbudaAntigua.Barbuda;
  using System;
  using System.Threading;

  /// <summary>
  /// The update strategy for Barbuda device. Contains a strategy of updates and reactions to failure
  /// </summary>
  public sealed class BarbudaUpdateStrategy : BarbudaAntiguaUpdateStrategyBase<BarbudaDeviceViewModel, BarbudaBootloaderDeviceViewModel>
        {
            private readonly BarbudaLedDeviceViewModel barbudaLed;

            public BarbudaUpdateStrategy(
              DeviceViewModelsPool devicesPool,
              IFirmwareUpdateable device,
              Action<DeviceUpdateStatus> deviceUpdateStatusCallback,
              Action<int> progressCallback,
              CancellationToken cancellationToken)
              : base(devicesPool,
                device as BarbudaDeviceViewModel,
                null,
                deviceUpdateStatusCallback,
                progressCallback,
                cancellationToken)
            {
                // The lookup runs once, so an LED device added to the pool later is not tracked.
                // The device must be a BarbudaDeviceViewModel, because the match reads its
                // InstanceKey.
                barbudaLed = DevicesPool.Devices.OfType<BarbudaLedDeviceViewModel>().FirstOrDefault(barLed => barLed.InstanceKey.SerialNumber == this.Barbuda.InstanceKey.SerialNumber);
            }

            private BarbudaDeviceViewModel Barbuda
            {
                get
                {
                    return this.Device;
                }
            }

            protected override void BanAdditionalDevices()
            {
                if (this.barbudaLed != null)
                {
                    this.DevicesPool.BanDevice(this.barbudaLed);
                }
            }

            protected override void CleanUpBootloaderAfterUpdate(BarbudaBootloaderDeviceViewModel bootloader)
            {
                base.CleanUpBootloaderAfterUpdate(bootloader);

                this.DevicesPool.RemoveFromBanDevice(this.barbudaLed);
            }
        }
    }
