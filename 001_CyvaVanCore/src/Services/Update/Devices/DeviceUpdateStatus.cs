/*
 * Lists the stages of a device update. Members number from zero, so the default value is None.
 */
namespace CyvaVan.Core.Services.Update.Devices
{
    public enum DeviceUpdateStatus
    {
        None,
        Downloading,
        DownloadFailed,
        DownloadCompleted,
        BootingDevice,
        BootFailed,
        BootCompleted,
        Updating,
        UpdateFailed,
        WaitingForDevice,
        Completed,
        Cancelled,
        Skipped
    }
}
