/*
 * Update strategies for the SpecOmega device, whose device type parameter is
 * SpecOmegaLedDeviceViewModel. One variant hands BarbudaAntiguaUpdateStrategyBase a bootloader
 * view model and the other the LED view model, each with null in the other slot. Neither adds
 * overrides, so the base handles the whole update.
 */
using CyvaVan.Core.ViewModels;
using CyvaVan.Core.ViewModels.ProDevices.SpecOmega;
using System;
using System.Threading;

namespace CyvaVan.Core.Services.Update.Devices
{
    public sealed class SpecOmegaBootloaderUpdateStrategy : BarbudaAntiguaUpdateStrategyBase<SpecOmegaLedDeviceViewModel, SpecOmegaBootloaderDeviceViewModel>
    {
        #region Construction

        public SpecOmegaBootloaderUpdateStrategy(DeviceViewModelsPool devicesPool,
            IFirmwareUpdateable device,
            Action<DeviceUpdateStatus> deviceUpdateStatusCallback,
            Action<int> progressCallback,
            CancellationToken cancellationToken)
            : base(devicesPool, null, device as SpecOmegaBootloaderDeviceViewModel, deviceUpdateStatusCallback, progressCallback, cancellationToken)
        {

        }

        #endregion
    }

    public sealed class SpecOmegaUpdateStrategy : BarbudaAntiguaUpdateStrategyBase<SpecOmegaLedDeviceViewModel, SpecOmegaBootloaderDeviceViewModel>
    {
        #region Construction

        public SpecOmegaUpdateStrategy(DeviceViewModelsPool devicesPool,
            IFirmwareUpdateable device,
            Action<DeviceUpdateStatus> deviceUpdateStatusCallback,
            Action<int> progressCallback,
            CancellationToken cancellationToken)
            : base(devicesPool, device as SpecOmegaLedDeviceViewModel, null, deviceUpdateStatusCallback, progressCallback, cancellationToken)
        {

        }

        #endregion
    }

}
