/*
 * Update strategies for the Revenant device, one for a bootloader view model and one for the
 * device view model, each passing null for the other slot of BarbudaAntiguaUpdateStrategyBase. The
 * device variant pairs the device with the Revenant LED view model that has the same serial
 * number. It keeps that LED banned in the pool from BanAdditionalDevices until the bootloader
 * cleanup after the update.
 */
using CyvaVan.Core.ViewModels;
using CyvaVan.Core.ViewModels.ProDevices.Revenant;
using System;
using System.Linq;
using System.Threading;

namespace CyvaVan.Core.Services.Update.Devices
{
    public sealed class RevenantBootloaderUpdateStrategy : BarbudaAntiguaUpdateStrategyBase<RevenantDeviceViewModel, RevenantBootloaderDeviceViewModel>
    {
        #region Construction

        public RevenantBootloaderUpdateStrategy(DeviceViewModelsPool devicesPool,
            IFirmwareUpdateable device,
            Action<DeviceUpdateStatus> deviceUpdateStatusCallback,
            Action<int> progressCallback,
            CancellationToken cancellationToken)
            : base(devicesPool, null, device as RevenantBootloaderDeviceViewModel, deviceUpdateStatusCallback, progressCallback, cancellationToken)
        {

        }

        #endregion
    }

    public sealed class RevenantUpdateStrategy : BarbudaAntiguaUpdateStrategyBase<RevenantDeviceViewModel, RevenantBootloaderDeviceViewModel>
    {
        #region Fields
        private readonly RevenantLedDeviceViewModel revenantLed;
        #endregion
        #region Construction

        public RevenantUpdateStrategy(DeviceViewModelsPool devicesPool,
            IFirmwareUpdateable device,
            Action<DeviceUpdateStatus> deviceUpdateStatusCallback,
            Action<int> progressCallback,
            CancellationToken cancellationToken)
            : base(devicesPool, device as RevenantDeviceViewModel, null, deviceUpdateStatusCallback, progressCallback, cancellationToken)
        {
            // Device was assigned by the base constructor, which has already run. revenantLed
            // stays null if the pool holds no Revenant LED with this serial number.
            revenantLed = DevicesPool.Devices.OfType<RevenantLedDeviceViewModel>().FirstOrDefault(barLed => barLed.InstanceKey.SerialNumber == Revenant.InstanceKey.SerialNumber);
        }

        #endregion

        #region FirmwareUpdateStrategyBase overrides

        private RevenantDeviceViewModel Revenant
        {
            get { return Device; }
        }

        protected override void BanAdditionalDevices()
        {
            // The null check skips banning when no LED was found at construction.
            if (revenantLed != null)
            {
                DevicesPool.BanDevice(revenantLed);
            }
        }

        protected override void CleanUpBootloaderAfterUpdate(RevenantBootloaderDeviceViewModel bootloader)
        {
            // The base cleanup runs first, and the LED ban is removed after it.
            base.CleanUpBootloaderAfterUpdate(bootloader);

            DevicesPool.RemoveFromBanDevice(revenantLed);
        }

        #endregion
    }
}
