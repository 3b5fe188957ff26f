/*
 * Update strategies for the Jotun device, built on BarbudaAntiguaUpdateStrategyBase. The
 * bootloader variant gives the base only a bootloader view model, and the normal variant gives it
 * only the device view model. The normal variant also finds the Jotun LED view model with the
 * device's serial number. It bans that LED from the pool while the update runs and lifts the ban
 * after the bootloader has been cleaned up.
 */
using CyvaVan.Core.ViewModels;
using CyvaVan.Core.ViewModels.BarbudaAntigua.Jotun;
using System;
using System.Linq;
using System.Threading;

namespace CyvaVan.Core.Services.Update.Devices
{
    public sealed class JotunBootloaderUpdateStrategy : BarbudaAntiguaUpdateStrategyBase<JotunDeviceViewModel, JotunBootloaderDeviceViewModel>
    {
        #region Construction

        public JotunBootloaderUpdateStrategy(DeviceViewModelsPool devicesPool,
            IFirmwareUpdateable device,
            Action<DeviceUpdateStatus> deviceUpdateStatusCallback,
            Action<int> progressCallback,
            CancellationToken cancellationToken)
            : base(devicesPool, null, device as JotunBootloaderDeviceViewModel, deviceUpdateStatusCallback, progressCallback, cancellationToken)
        {

        }

        #endregion
    }

    public sealed class JotunUpdateStrategy : BarbudaAntiguaUpdateStrategyBase<JotunDeviceViewModel, JotunBootloaderDeviceViewModel>
    {
        #region Fields
        private readonly JotunLedDeviceViewModel jotunLed;
        #endregion

        #region Construction

        public JotunUpdateStrategy(DeviceViewModelsPool devicesPool,
            IFirmwareUpdateable device,
            Action<DeviceUpdateStatus> deviceUpdateStatusCallback,
            Action<int> progressCallback,
            CancellationToken cancellationToken)
            : base(devicesPool, device as JotunDeviceViewModel, null, deviceUpdateStatusCallback, progressCallback, cancellationToken)
        {
            // This runs after the base constructor, so Device is already set. FirstOrDefault
            // leaves jotunLed null when no LED view model in the pool has a matching serial
            // number.
            jotunLed = DevicesPool.Devices.OfType<JotunLedDeviceViewModel>().FirstOrDefault(barLed => barLed.InstanceKey.SerialNumber == Jotun.InstanceKey.SerialNumber);
        }

        #endregion

        #region FirmwareUpdateStrategyBase overrides

        private JotunDeviceViewModel Jotun
        {
            get { return Device; }
        }

        protected override void BanAdditionalDevices()
        {
            // With no matching LED, nothing extra is banned.
            if (jotunLed != null)
            {
                DevicesPool.BanDevice(jotunLed);
            }
        }

        protected override void CleanUpBootloaderAfterUpdate(JotunBootloaderDeviceViewModel bootloader)
        {
            base.CleanUpBootloaderAfterUpdate(bootloader);

            // The LED ban is lifted only after the base cleanup has run.
            DevicesPool.RemoveFromBanDevice(jotunLed);
        }

        #endregion
    }
}
