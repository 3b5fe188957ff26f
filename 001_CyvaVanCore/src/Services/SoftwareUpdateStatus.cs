/*
 * Lists update check, download and verification states; Unknown, being first, is the default
 * value.
 */
namespace CyvaVan.Core.Services
{
    public enum SoftwareUpdateStatus
    {
        Unknown,
        Available,
        LatestVersion,
        ErrorChecking,
        Downloading,
        ErrorDownloading,
        Verifying,
        ErrorServerVerifying,
        ErrorVerifying,
        Done
    }
}
