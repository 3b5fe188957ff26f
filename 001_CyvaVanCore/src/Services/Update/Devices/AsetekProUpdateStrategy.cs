/*
 * Updates a cooler's firmware in one stage. A firmware file is staged first, either by copying a
 * given local file into the firmware update folder or by downloading one for the device type. The
 * file is then handed to the device view model, and the strategy follows the model's events. Each
 * step reports a status through the base callback. OnStatusChanged is the one place that lifts the
 * device's ban in the pool on end states, and after a successful load it waits for the device to
 * report its version before announcing completion.
 */
using System;
using System.IO;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.ViewModels;

namespace CyvaVan.Core.Services.Update.Devices
{
    public class AsetekProUpdateStrategy : DeviceUpdateStrategyBase
    {
        /// <summary>
        /// Set by an as-cast in the constructor, so it is null when the passed device is of another
        /// type.
        /// </summary>
        private readonly AsetekCoolerProViewModel device;
        /// <summary>
        /// Path of the staged firmware file. MoveFirmware or DownloadFirmware sets it, and
        /// StartFirmwareUpdate reads it, so it must be set before that call.
        /// </summary>
        private string fileLocation;

        public AsetekProUpdateStrategy(DeviceViewModelsPool devicesPool, IFirmwareUpdateable device, Action<DeviceUpdateStatus> deviceUpdateStatusCallback, Action<int> progressCallback, CancellationToken cancellationToken)
            : base(devicesPool, deviceUpdateStatusCallback, progressCallback, cancellationToken)
        {
            this.device = device as AsetekCoolerProViewModel;
        }

        protected IFirmwareUpdateable Device => device;

        protected string FileLocation => fileLocation;

        public override async Task Update(string path)
        {
            try
            {
                // True only when the file was staged. A path that does not exist leaves it false,
                // and then no status is reported at all.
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
                    // Cancellation is checked before and after announcing the boot, so a cancel
                    // requested during staging stops before the device is touched; the outer catch
                    // turns it into Cancelled.
                    CancellationToken.ThrowIfCancellationRequested();

                    OnStatusChanged(DeviceUpdateStatus.BootingDevice);

                    CancellationToken.ThrowIfCancellationRequested();

                    // Handlers are attached before the update starts so no early event from the
                    // device is missed. UnsubscribeFromDevice removes them again on load or error.
                    device.FirmwareLoaded += FirmwareLoaded;
                    device.FirmwareUpdateError += FirmwareUpdateError;
                    device.FirmwareProcess += FirmwareProcess;
                    device.StartFirmwareUpdate(fileLocation);
                }
            }
            catch (OperationCanceledException)
            {
                OnStatusChanged(DeviceUpdateStatus.Cancelled);
            }
            catch (Exception)
            {
                // The staging methods catch their own failures and return false, so this catch
                // covers errors raised while subscribing or starting the update.
                OnStatusChanged(DeviceUpdateStatus.BootFailed);
            }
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

                // No copy is made when the file already sits in the firmware folder under the same
                // name. For example, a file named fw.bin elsewhere is copied into that folder as
                // fw.bin, overwriting any older copy.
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

        private void FirmwareLoaded(object sender, EventArgs e)
        {
            // Handlers are detached first so a later event from the device cannot report a second
            // outcome.
            UnsubscribeFromDevice();

            OnStatusChanged(DeviceUpdateStatus.WaitingForDevice);
        }

        private void FirmwareUpdateError(object sender, EventArgs e)
        {
            UnsubscribeFromDevice();

            OnStatusChanged(DeviceUpdateStatus.UpdateFailed);
        }

        private void FirmwareProcess(object sender, int e)
        {
            // Progress values from the device are forwarded unchanged.
            ProgressCallback(e);
        }

        private void UnsubscribeFromDevice()
        {
            device.FirmwareLoaded -= FirmwareLoaded;
            device.FirmwareUpdateError -= FirmwareUpdateError;
            device.FirmwareProcess -= FirmwareProcess;
        }

        public override void Skip()
        {
            // Only reports the status: Skipped is not an end state in OnStatusChanged, so the pool
            // ban is left as it is, unlike Cancel.
            OnStatusChanged(DeviceUpdateStatus.Skipped);
        }

        public override void Cancel()
        {
            OnStatusChanged(DeviceUpdateStatus.Cancelled);
        }

        private void OnStatusChanged(DeviceUpdateStatus status)
        {
            DeviceUpdateStatusCallback(status);

            // End states release the device from the pool's ban list. WaitingForDevice also
            // subscribes to the first version the device reports, which re-enters this method with
            // Completed. Completed is not in the list, so that second call only invokes the
            // callback.
            if (status == DeviceUpdateStatus.WaitingForDevice
                || status == DeviceUpdateStatus.UpdateFailed
                || status == DeviceUpdateStatus.Cancelled
                || status == DeviceUpdateStatus.DownloadFailed
                || status == DeviceUpdateStatus.BootFailed)
            {
                DevicesPool.RemoveFromBanDevice(device);

                if (status == DeviceUpdateStatus.WaitingForDevice)
                {
                    device.OnSetVersion.Take(1).Subscribe(s => OnStatusChanged(DeviceUpdateStatus.Completed));
                }
            }
        }

        private async Task<bool> DownloadFirmware()
        {
            OnStatusChanged(DeviceUpdateStatus.Downloading);

            try
            {
                CancellationToken.ThrowIfCancellationRequested();

                // The firmware is looked up by the device type in the instance key. A cancellation
                // while awaiting the download surfaces here as OperationCanceledException and
                // becomes Cancelled.
                var instanceKey = this.Device.InstanceKey;
                fileLocation = await FirmwareUpdateDownloader.LoadFirmware(instanceKey.DeviceTypeInfo, this.CancellationToken);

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
    }
}
