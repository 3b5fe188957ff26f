/*
 * Runs a two-stage firmware update for devices that flash through a separate bootloader. The
 * firmware file is staged by copy or download, and the running device is told to restart into its
 * bootloader. The strategy watches the pool's device collection until the bootloader is added,
 * then flashes through it. It then watches again until the running device comes back and reports
 * its version. A strategy built with the bootloader already present skips the restart step. The
 * pool's ban list keeps the devices involved out of normal handling while the update runs, and the
 * end states in OnStatusChanged release it.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.Services.Interfaces;
using CyvaVan.Core.ViewModels;
using CyvaVan.Core.ViewModels.BarbudaAntigua.Antigua;
using CyvaVan.Core.ViewModels.BarbudaAntigua.Barbuda;

namespace CyvaVan.Core.Services.Update.Devices
{
    /// <summary>
    /// TDevice is the running device, which can start the restart into the bootloader; TBootloader
    /// is the device in bootloader mode, which takes the firmware file. The sealed subclasses below
    /// pass null for one of the two.
    /// </summary>
    public abstract class BarbudaAntiguaUpdateStrategyBase<TDevice, TBootloader> : DeviceUpdateStrategyBase
        where TDevice : DeviceViewModelBase, IFirmwareUpdateable, IDeviceFirmwareStart
        where TBootloader : DeviceViewModelBase, IBootloaderFirmwareLoad
    {
        private readonly TDevice device;
        /// <summary>
        /// Not readonly: when the strategy starts from the running device, this is filled once the
        /// bootloader appears in the pool.
        /// </summary>
        private TBootloader bootloaderDevice;
        private string fileLocation;

        protected BarbudaAntiguaUpdateStrategyBase(DeviceViewModelsPool devicesPool, TDevice device, TBootloader bootloader, Action<DeviceUpdateStatus> deviceUpdateStatusCallback, Action<int> progressCallback, CancellationToken cancellationToken)
            : base(devicesPool, deviceUpdateStatusCallback, progressCallback, cancellationToken)
        {
            this.device = device;
            this.bootloaderDevice = bootloader;
        }

        protected TDevice Device => device;

        protected TBootloader BootloaderDevice => bootloaderDevice;

        protected string FileLocation => fileLocation;

        public override async Task Update(string path)
        {
            try
            {
                bool isCorruptedPackageLoaded = false;

                if (path != null)
                {
                    isCorruptedPackageLoaded = File.Exists(path) && MoveFirmware(path);
                }
                else
                {
                    isCorruptedPackageLoaded = await DownloadFirmware();
                }

                if (isCorruptedPackageLoaded)
                {
                    CancellationToken.ThrowIfCancellationRequested();

                    OnStatusChanged(DeviceUpdateStatus.BootingDevice);

                    CancellationToken.ThrowIfCancellationRequested();

                    // A bootloader given at construction is flashed straight away. Otherwise the
                    // extra devices and the running device are banned, and the collection handler
                    // is attached. Only then is the restart started, so a bootloader that is added
                    // quickly is not missed.
                    if (bootloaderDevice != null)
                    {
                        OnBootloaderAppeared();
                    }
                    else
                    {
                        BanAdditionalDevices();
                        DevicesPool.BanDevice(Device);
                        DevicesPool.Devices.CollectionChanged += DevicesCollectionChanged_WaitingBootloader;
                        Device.StartFirmwareUpdate(null);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                OnStatusChanged(DeviceUpdateStatus.Cancelled);
            }
            catch (Exception)
            {
                OnStatusChanged(DeviceUpdateStatus.BootFailed);
                // Detaches the bootloader wait so a failed start does not leave a handler on the
                // pool.
                DevicesPool.Devices.CollectionChanged -= DevicesCollectionChanged_WaitingBootloader;
            }
        }

        public override void Skip()
        {
            OnStatusChanged(DeviceUpdateStatus.Skipped);
        }

        public override void Cancel()
        {
            OnStatusChanged(DeviceUpdateStatus.Cancelled);
        }

        /// <summary>
        /// Reached either directly from Update or from the collection handler once the bootloader
        /// is added. Only cancellation is caught here, and it becomes Cancelled.
        /// </summary>
        protected void OnBootloaderAppeared()
        {
            try
            {
                OnStatusChanged(DeviceUpdateStatus.BootCompleted);

                CancellationToken.ThrowIfCancellationRequested();

                UpdateFirmware();
            }
            catch (OperationCanceledException)
            {
                OnStatusChanged(DeviceUpdateStatus.Cancelled);
            }
        }

        protected void OnStatusChanged(DeviceUpdateStatus status)
        {
            DeviceUpdateStatusCallback(status);

            // On end states the virtual cleanup runs, which by default lifts the running device's
            // ban. WaitingForDevice also bans the bootloader and starts watching for the running
            // device to return.
            if (status == DeviceUpdateStatus.WaitingForDevice
                || status == DeviceUpdateStatus.UpdateFailed
                || status == DeviceUpdateStatus.Cancelled
                || status == DeviceUpdateStatus.DownloadFailed
                || status == DeviceUpdateStatus.BootFailed)
            {
                CleanUpBootloaderAfterUpdate(bootloaderDevice);

                if (status == DeviceUpdateStatus.WaitingForDevice)
                {
                    WaitForDevice();
                }
            }
        }

        protected void BootloaderFirmwareProcess(object sender, int e)
        {
            // Progress values from the bootloader are forwarded unchanged.
            ProgressCallback(e);
        }

        protected void WaitForDevice()
        {
            // Banning the bootloader keeps it out of normal handling while it is still present.
            // DevicesCollectionChanged_WaitingDevice picks up the running device's return.
            DevicesPool.BanDevice(bootloaderDevice);
            DevicesPool.Devices.CollectionChanged += DevicesCollectionChanged_WaitingDevice;
        }

        protected async Task<bool> DownloadFirmware()
        {
            OnStatusChanged(DeviceUpdateStatus.Downloading);

            try
            {
                CancellationToken.ThrowIfCancellationRequested();

                // Bootloader strategies have no running device, so the instance key then comes
                // from the bootloader, which must also implement IFirmwareUpdateable. A failed
                // cast lands in the general catch as DownloadFailed.
                IFirmwareUpdateable device = (IFirmwareUpdateable)Device ?? (IFirmwareUpdateable)bootloaderDevice;
                var deviceKey = device.InstanceKey;
                fileLocation = await FirmwareUpdateDownloader.LoadFirmware(deviceKey.DeviceTypeInfo, CancellationToken);

                OnStatusChanged(DeviceUpdateStatus.DownloadCompleted);
            }
            catch (OperationCanceledException)
            {
                OnStatusChanged(DeviceUpdateStatus.Cancelled);

                return false;
            }
            catch (Exception)
            {
                OnStatusChanged(DeviceUpdateStatus.DownloadFailed);

                return false;
            }

            return true;
        }

        protected bool MoveFirmware(string path)
        {
            OnStatusChanged(DeviceUpdateStatus.Downloading);

            try
            {
                CancellationToken.ThrowIfCancellationRequested();

                var fileName = Path.GetFileName(path);
                var firmwareFolder = UtilFunctions.GetFirmwareUpdateFolderPath();
                var firmwarePath = Path.Combine(firmwareFolder, fileName);

                // The copy is skipped when the given file already is the staged one; File.Copy
                // overwrites an older file of the same name.
                if (path != firmwarePath)
                {
                    if (!Directory.Exists(firmwareFolder))
                    {
                        Directory.CreateDirectory(firmwareFolder);
                    }

                    File.Copy(path, firmwarePath, true);
                }

                fileLocation = firmwarePath;

                OnStatusChanged(DeviceUpdateStatus.DownloadCompleted);
            }
            catch (OperationCanceledException)
            {
                OnStatusChanged(DeviceUpdateStatus.Cancelled);

                return false;
            }
            catch (Exception)
            {
                OnStatusChanged(DeviceUpdateStatus.DownloadFailed);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Virtual hook run on every end state. The default lifts the running device's ban and
        /// ignores the bootloader argument.
        /// </summary>
        protected virtual void CleanUpBootloaderAfterUpdate(TBootloader bootloader)
        {
            DevicesPool.RemoveFromBanDevice(Device);
        }

        /// <summary>
        /// Callers pass the event sender, so the handlers are removed from whichever view model
        /// raised the event.
        /// </summary>
        protected void UnsubscribeFromBootloader(IBootloaderFirmwareLoad bootloaderViewModel)
        {
            bootloaderViewModel.FirmwareLoaded -= BootloaderFirmwareLoaded;
            bootloaderViewModel.FirmwareUpdateError -= BootloaderFirmwareUpdateError;
            bootloaderViewModel.FirmwareProcess -= BootloaderFirmwareProcess;
        }

        /// <summary>
        /// Empty hook, called before the running device is banned, for subclasses that must keep
        /// more devices out while the restart runs.
        /// </summary>
        protected virtual void BanAdditionalDevices()
        {
        }

        private void DevicesCollectionChanged_WaitingDevice(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Only additions matter. The first added item of type TDevice is taken as the
                // returned device; additions of other types leave the handler waiting.
                case NotifyCollectionChangedAction.Add:
                {
                    var device = e.NewItems.OfType<TDevice>().FirstOrDefault();

                    if (device != null)
                    {
                        OnFirmwareUpdateCompleted(device);
                        // The whole ban list is cleared and the handler detached before waiting
                        // for the first version report, which then becomes Completed.
                        DevicesPool.ClearBanList();
                        DevicesPool.Devices.CollectionChanged -= DevicesCollectionChanged_WaitingDevice;

                        device
                            .OnSetVersion
                            .Take(1)
                            .Subscribe(s => OnStatusChanged(DeviceUpdateStatus.Completed));
                    }

                    break;
                }
            }
        }

        private void UpdateFirmware()
        {
            // Requires bootloaderDevice to be set. The handlers are attached before flashing
            // starts, so load, error and progress events from the bootloader all reach this
            // strategy.
            OnStatusChanged(DeviceUpdateStatus.Updating);

            CancellationToken.ThrowIfCancellationRequested();

            bootloaderDevice.FirmwareLoaded += BootloaderFirmwareLoaded;
            bootloaderDevice.FirmwareUpdateError += BootloaderFirmwareUpdateError;
            bootloaderDevice.FirmwareProcess += BootloaderFirmwareProcess;

            bootloaderDevice.UpdateFirmware(fileLocation);
        }

        private void BootloaderFirmwareLoaded(object sender, EventArgs e)
        {
            // Detaching before the status change keeps a later event from reporting a second
            // result.
            UnsubscribeFromBootloader(sender as IBootloaderFirmwareLoad);

            OnStatusChanged(DeviceUpdateStatus.WaitingForDevice);
        }

        private void BootloaderFirmwareUpdateError(object sender, EventArgs e)
        {
            UnsubscribeFromBootloader(sender as IBootloaderFirmwareLoad);

            OnStatusChanged(DeviceUpdateStatus.UpdateFailed);
        }

        private void DevicesCollectionChanged_WaitingBootloader(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                {
                    // The first added TBootloader becomes the bootloader. The handler is detached
                    // before flashing so another addition cannot start a second flash.
                    var device = e.NewItems.OfType<TBootloader>().FirstOrDefault();

                    if (device != null)
                    {
                        bootloaderDevice = device;

                        DevicesPool.Devices.CollectionChanged -= DevicesCollectionChanged_WaitingBootloader;

                        OnBootloaderAppeared();
                    }

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Starts from a device already in bootloader mode. The running device is null, so Update
    /// flashes at once and the instance key comes from the bootloader.
    /// </summary>
    public sealed class AntiguaBootloaderUpdateStrategy : BarbudaAntiguaUpdateStrategyBase<AntiguaLedDeviceViewModel, AntiguaBootloaderDeviceViewModel>
    {
        public AntiguaBootloaderUpdateStrategy(DeviceViewModelsPool devicesPool, IFirmwareUpdateable device, Action<DeviceUpdateStatus> deviceUpdateStatusCallback, Action<int> progressCallback, CancellationToken cancellationToken)
            : base(devicesPool, null, device as AntiguaBootloaderDeviceViewModel, deviceUpdateStatusCallback, progressCallback, cancellationToken)
        {
        }
    }

    /// <summary>
    /// Starts from the running device with no bootloader, so Update restarts it and waits for the
    /// bootloader to be added.
    /// </summary>
    public sealed class AntiguaUpdateStrategy : BarbudaAntiguaUpdateStrategyBase<AntiguaLedDeviceViewModel, AntiguaBootloaderDeviceViewModel>
    {
        public AntiguaUpdateStrategy(DeviceViewModelsPool devicesPool, IFirmwareUpdateable device, Action<DeviceUpdateStatus> deviceUpdateStatusCallback, Action<int> progressCallback, CancellationToken cancellationToken)
            : base(devicesPool, device as AntiguaLedDeviceViewModel, null, deviceUpdateStatusCallback, progressCallback, cancellationToken)
        {
        }
    }

    /// <summary>
    /// Follows the same bootloader-first path as AntiguaBootloaderUpdateStrategy, using the Barbuda
    /// device types.
    /// </summary>
    public sealed class BarbudaBootloaderUpdateStrategy : BarbudaAntiguaUpdateStrategyBase<BarbudaDeviceViewModel, BarbudaBootloaderDeviceViewModel>
    {
        public BarbudaBootloaderUpdateStrategy(DeviceViewModelsPool devicesPool, IFirmwareUpdateable device, Action<DeviceUpdateStatus> deviceUpdateStatusCallback, Action<int> progressCallback, CancellationToken cancellationToken)
            : base(devicesPool, null, device as BarbudaBootloaderDeviceViewModel, deviceUpdateStatusCallback, progressCallback, cancellationToken)
        {
        }
    }
}
