/*
 * Update strategies for the Surtur device on top of BarbudaAntiguaUpdateStrategyBase: a bootloader
 * variant and a device variant, each passing null for the slot it does not fill. The device
 * variant finds the Surtur LED view model with the device's serial number, bans it while the
 * update runs and unbans it once the bootloader cleanup is done.
 */
using CyvaVan.Core.ViewModels;
using CyvaVan.Core.ViewModels.ProDevices.Surtur;
using System;
using System.Linq;
using System.Threading;

namespace CyvaVan.Core.Services.Update.Devices
{
    public sealed class SurturBootloaderUpdateStrategy : BarbudaAntiguaUpdateStrategyBase<SurturDeviceViewModel, SurturBootloaderDeviceViewModel>
    {
        #region Construction

        public SurturBootloaderUpdateStrategy(DeviceViewModelsPool devicesPool,
            IFirmwareUpdateable device,
            Action<DeviceUpdateStatus> deviceUpdateStatusCallback,
            Action<int> progressCallback,
            CancellationToken cancellationToken)
            : base(devicesPool, null, device as SurturBootloaderDeviceViewModel, deviceUpdateStatusCallback, progressCallback, cancellationToken)
        {

        }

        #endregion
    }

    public sealed class SurturUpdateStrategy : BarbudaAntiguaUpdateStrategyBase<SurturDeviceViewModel, SurturBootloaderDeviceViewModel>
    {
        #region Fields
        private readonly SurturLedDeviceViewModel SurturLed;
        #endregion
        #region Construction

        public SurturUpdateStrategy(DeviceViewModelsPool devicesPool,
            IFirmwareUpdateable device,
            Action<DeviceUpdateStatus> deviceUpdateStatusCallback,
            Action<int> progressCallback,
            CancellationToken cancellationToken)
            : base(devicesPool, device as SurturDeviceViewModel, null, deviceUpdateStatusCallback, progressCallback, cancellationToken)
        {
            // The base constructor has already set Device, which Surtur reads. SurturLed is null
            // when the pool has no Surtur LED with a matching serial number.
            SurturLed = DevicesPool.Devices.OfType<SurturLedDeviceViewModel>().FirstOrDefault(barLed => barLed.InstanceKey.SerialNumber == Surtur.InstanceKey.SerialNumber);
        }

        #endregion

        #region FirmwareUpdateStrategyBase overrides

        private SurturDeviceViewModel Surtur
        {
            get { return Device; }
        }

        protected override void BanAdditionalDevices()
        {
            // When no LED was found, only the base's own banning applies.
            if (SurturLed != null)
            {
                DevicesPool.BanDevice(SurturLed);
            }
        }

        protected override void CleanUpBootloaderAfterUpdate(SurturBootloaderDeviceViewModel bootloader)
        {
            // The base cleanup must finish before the LED leaves the ban list.
            base.CleanUpBootloaderAfterUpdate(bootloader);

            DevicesPool.RemoveFromBanDevice(SurturLed);
        }

        #endregion
    }

}
