/*
 * Builds a firmware FileDownloader from a device's firmware file prefix, or returns null when the
 * registry gives no prefix for that device.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Core.DeviceDefinitions;

namespace CyvaVan.Core.Services.Update
{
    public static class FirmwareFileDownloaderFactory
    {
        public static FileDownloader GetDownloader(DeviceDistinguishInfo deviceInfo)
        {
            string filePrefix = DeviceNameRegistry.GetFirmwareFilePrefix(deviceInfo);

            if (filePrefix == null)
            {
                return null;
            }
            else
            {
                // For prefix "P", this gives "P-{0}.zip", "PUpdate.txt" and "PChecksum.txt"; the
                // doubled braces leave {0} for the version.
                return new FileDownloader(FileType.Firmware, $"{filePrefix}-{{0}}.zip", $"{filePrefix}Update.txt", $"{filePrefix}Checksum.txt");
            }
        }
    }
}
