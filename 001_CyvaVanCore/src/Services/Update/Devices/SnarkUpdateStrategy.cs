/*
 * Update strategies for the Snark device, whose device type parameter is SnarkLedDeviceViewModel.
 * The bootloader variant gives BarbudaAntiguaUpdateStrategyBase only a bootloader view model, and
 * the normal variant gives it only the LED view model. Neither variant overrides base behaviour,
 * so no companion device is banned here.
 */
using CyvaVan.Core.ViewModels;
using CyvaVan.Core.ViewModels.ProDevices.Snark;
using System;
using System.Threading;

namespace CyvaVan.Core.Services.Update.Devices
{
    public sealed class SnarkBootloaderUpdateStrategy : BarbudaAntiguaUpdateStrategyBase<SnarkLedDeviceViewModel, SnarkBootloaderDeviceViewModel>
    {
        #region Construction

        public SnarkBootloaderUpdateStrategy(DeviceViewModelsPool devicesPool,
            IFirmwareUpdateable device,
            Action<DeviceUpdateStatus> deviceUpdateStatusCallback,
            Action<int> progressCallback,
            CancellationToken cancellationToken)
            : base(devicesPool, null, device as SnarkBootloaderDeviceViewModel, deviceUpdateStatusCallback, progressCallback, cancellationToken)
        {

        }

        #endregion
    }

    public sealed class SnarkUpdateStrategy : BarbudaAntiguaUpdateStrategyBase<SnarkLedDeviceViewModel, SnarkBootloaderDeviceViewModel>
    {
        #region Construction

        public SnarkUpdateStrategy(DeviceViewModelsPool devicesPool,
            IFirmwareUpdateable device,
            Action<DeviceUpdateStatus> deviceUpdateStatusCallback,
            Action<int> progressCallback,
            CancellationToken cancellationToken)
            : base(devicesPool, device as SnarkLedDeviceViewModel, null, deviceUpdateStatusCallback, progressCallback, cancellationToken)
        {

        }

        #endregion
    }

}
