/*
 * Lists download and verification outcomes. DownloadingStarted is zero and so the default value.
 */
namespace CyvaVan.Core.Services.Update
{
    public enum FileDownloaderStatus
    {
        DownloadingStarted,
        DownloadingCancelled,
        DownloadingError,
        VerificationError,
        VerificationServerError,
        VerificationFinished
    }
}
