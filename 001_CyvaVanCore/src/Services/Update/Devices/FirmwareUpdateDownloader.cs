/*
 * Checks for newer device firmware and downloads it, using the downloader that
 * FirmwareFileDownloaderFactory picks for the device type. CheckForFirmwareUpdate compares the
 * parsed latest version with the device's own version and records the newer one on the view model.
 * LoadFirmware fetches the file and returns its name.
 */
using CyvaVan.Core.ViewModels.ModalDialog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyvaVan.Core.Services.Update.Devices
{
    public static class FirmwareUpdateDownloader
    {
        public static async Task<bool> CheckForFirmwareUpdate(BaseDevicesItemViewModel devicesItem)
        {
            Version latestVersion = await GetLatestVersionAsync(devicesItem);

            Version deviceVersion;
            // TryParse leaves deviceVersion null when FirmwareVersion is missing or malformed, and
            // the check below then records nothing.
            Version.TryParse(devicesItem.FirmwareVersion, out deviceVersion);

            // Version compares one component at a time, so a latest version of 1.10.0 beats a
            // device at 1.9.2, although it sorts lower as text.
            if (latestVersion != null &&
                deviceVersion != null &&
                latestVersion > deviceVersion)
            {
                devicesItem.FirmwareVersionAvailable = latestVersion.ToString();
            }

            // The result comes from the view model's own property, not straight from the
            // comparison above.
            return devicesItem.HasFirmwareUpdate;
        }

        public static async Task<string> LoadFirmware(Common.DevicesDefinitions.Common.DeviceDistinguishInfo deviceInfo,
            CancellationToken cancellationToken)
        {
            // Cancellation is checked only here, before the download starts; the download call
            // does not receive the token.
            cancellationToken.ThrowIfCancellationRequested();
            var filename = await FirmwareFileDownloaderFactory.GetDownloader(deviceInfo).DownloadFile();

            // A null file name from the downloader becomes an exception instead of a return value.
            if (filename == null)
            {
                throw new Exception("File is not loaded");
            }

            return filename;
        }

        #region GetLatestVersionAsync

        private static async Task<Version> GetLatestVersionAsync(BaseDevicesItemViewModel devicesItem)
        {
            var deviceInfo = devicesItem.InstanceKey;
            string fwVersion = await FirmwareFileDownloaderFactory.GetDownloader(deviceInfo.DeviceTypeInfo).GetVersion();
            Version version;
            Version.TryParse(fwVersion, out version);

            return version;
        }

        #endregion
    }
}
