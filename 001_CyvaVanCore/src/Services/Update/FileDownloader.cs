/*
 * Downloads an update archive from a server, checks it against a published MD5 checksum, and
 * extracts the archive's first entry into a local software or firmware folder. DownloadFile drives
 * the flow. GetVersion reads a version text file to build the versioned archive name, VerifyServer
 * probes the link and checks the server certificate, and GetChecksum reads the expected hash. Then
 * up to three attempts download and re-hash the file before Unzip runs. Progress and status go to
 * optional callbacks. The status field, set only through OnStatusChanged (including from the
 * WebClient completion handler), is what the retry loop reads to tell an error from a
 * cancellation.
 */
using System;
using System.ComponentModel;
using System.IdentityModel.Selectors;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using CyvaVan.Common.Shared.Utils;

namespace CyvaVan.Core.Services.Update
{
    public class FileDownloader
    {
        private const string DefaultBaseAddress = "https://www3.vendor.example/software/CLINK/";
        private readonly WebClient client;
        private readonly Action<FileDownloaderStatus> onStatusChanged;
        private readonly Action<int> onPercentageChanged;
        private readonly string fileName;
        private readonly string versionName;
        private readonly string checksumName;
        private readonly string downloadFolder;
        private bool isCanceled;
        private FileDownloaderStatus status;

        /// <summary>
        /// The update server. The host's configuration can name another one
        /// (appSettings "UpdateServerAddress"), e.g. a server on this machine for a run here.
        /// </summary>
        public static string BaseAddress { get; set; } =
            System.Configuration.ConfigurationManager.AppSettings["UpdateServerAddress"] ?? DefaultBaseAddress;

        /// <summary>
        /// fileName is a format string whose {0} receives the version, while versionName and
        /// checksumName are appended to BaseAddress. One WebClient serves every request this
        /// instance makes, so the handlers attached here see every file download it runs.
        /// </summary>
        public FileDownloader(FileType type, string fileName, string versionName, string checksumName, Action<int> onPercentageChanged = null, Action<FileDownloaderStatus> onStatusChanged = null)
        {
            client = new WebClient();
            client.DownloadProgressChanged += Client_DownloadProgressChanged;
            client.DownloadFileCompleted += Client_DownloadFileCompleted;
            this.onPercentageChanged = onPercentageChanged;
            this.onStatusChanged = onStatusChanged;
            this.fileName = fileName;
            this.versionName = versionName;
            this.checksumName = checksumName;
            downloadFolder = type == FileType.Software ? UtilFunctions.GetSoftwareUpdateFolderPath() : UtilFunctions.GetFirmwareUpdateFolderPath();
        }

        public async Task<string> GetVersion()
        {
            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
            string version = await ReadFile(BaseAddress + versionName);
            // Removes each invalid file-name character and every space so the version can be
            // spliced into a file name; for example "1.2.3\r\n" becomes "1.2.3", since carriage
            // return and line feed are invalid file-name characters.
            return invalidFileNameChars.Aggregate(version, (current, c) => current.Replace(c.ToString(), string.Empty)).Replace(@" ", string.Empty);
        }

        public async Task<string> DownloadFile()
        {
            // Resets the flag so that an earlier CancelDownloading does not stop this run.
            isCanceled = false;
            string version                = await GetVersion();
            // For example, fileName "X-{0}.zip" with version "1.2.3" gives "X-1.2.3.zip", used
            // both as the local name and as the remote path.
            string newFileVersioned       = string.Format(fileName, version);
            string downloadedFile         = Path.Combine(downloadFolder, newFileVersioned);
            string fileDownloadLink       = BaseAddress + newFileVersioned;

            // VerifyServer makes a live request to the archive link; if it returns false, nothing
            // is downloaded and VerificationServerError is reported.
            if (VerifyServer(fileDownloadLink))
            {
                OnStatusChanged(FileDownloaderStatus.DownloadingStarted);
                string checksum = await GetChecksum();

                if (!Directory.Exists(downloadFolder))
                {
                    Directory.CreateDirectory(downloadFolder);
                }

                const int retryTimes = 3;
                for (int tryingToDownload = 0; tryingToDownload < retryTimes; tryingToDownload++)
                {
                    // A file already on disk whose hash matches is reused without downloading it
                    // again.
                    if (!File.Exists(downloadedFile) || GetChecksumOfFile(downloadedFile) != checksum)
                    {
                        if (isCanceled)
                        {
                            // Goes through the completion handler so that status becomes
                            // DownloadingCancelled, as it would after a cancelled download.
                            Client_DownloadFileCompleted(this, new AsyncCompletedEventArgs(null, true, null));
                            return null;
                        }

                        try
                        {
                            // Exceptions are swallowed here; the status set by
                            // Client_DownloadFileCompleted decides whether to stop or try again.
                            await client.DownloadFileTaskAsync(fileDownloadLink, downloadedFile);
                        }
                        catch
                        {
                            if (status == FileDownloaderStatus.DownloadingCancelled)
                            {
                                return null;
                            }
                        }

                        // A download error or a hash mismatch moves on to the next of the three
                        // attempts.
                        if (status == FileDownloaderStatus.DownloadingError ||
                            GetChecksumOfFile(downloadedFile) != checksum)
                            continue;
                    }
                    
                    // Reached once the file on disk matches the checksum, whether it was reused or
                    // just downloaded.
                    if (status != FileDownloaderStatus.DownloadingCancelled)
                    {
                        OnStatusChanged(FileDownloaderStatus.VerificationFinished);
                        return Unzip(downloadedFile);
                    }
                }

                // After every attempt has failed, VerificationError is reported, unless the status
                // is already DownloadingError, which callers have received.
                if (status != FileDownloaderStatus.DownloadingError)
                {
                    OnStatusChanged(FileDownloaderStatus.VerificationError);
                }
            }
            else
            {
                OnStatusChanged(FileDownloaderStatus.VerificationServerError);
            }

            return null;
        }

        /// <summary>
        /// CancelAsync stops a WebClient transfer that is in progress, while the flag is checked
        /// before each download attempt and in GetChecksum.
        /// </summary>
        public void CancelDownloading()
        {
            isCanceled = true;
            client.CancelAsync();
        }

        private async Task<string> GetChecksum()
        {
            if (isCanceled)
            {
                return null;
            }

            string versionText = await ReadFile(BaseAddress + checksumName);
            // Strips CRLF pairs so the text can be compared with the lowercase hex string from
            // GetChecksumOfFile.
            return versionText.Replace("\r\n", string.Empty);
        }

        private void OnStatusChanged(FileDownloaderStatus s)
        {
            status = s;

            onStatusChanged?.Invoke(s);
        }

        private void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // When both are set, the cancellation is reported and the error is not.
            if(e.Cancelled | (e.Error != null))
            {
                if (e.Cancelled)
                {
                    OnStatusChanged(FileDownloaderStatus.DownloadingCancelled);
                    
                }
                else if (e.Error != null)
                {
                    OnStatusChanged(FileDownloaderStatus.DownloadingError);
                }
            }
        }

        private void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Skips callbacks while bytes received plus the expected total is 1024 or less, as
            // happens for tiny responses.
            if (onPercentageChanged != null && e.BytesReceived + e.TotalBytesToReceive > 1024)
            {
                onPercentageChanged(e.ProgressPercentage);
            }
        }

        /// <summary>
        /// Returns true only if the request succeeds without following redirects, a certificate was
        /// presented, its simple name equals the URL host exactly, and its chain validates. Any
        /// exception gives false.
        /// </summary>
        private bool VerifyServer(string source)
        {
            try
            {
                var uri      = new Uri(source);
                var request  = (HttpWebRequest)WebRequest.Create(uri);
                request.AllowAutoRedirect = false;

                var response = (HttpWebResponse)request.GetResponse();

                response.Close();

                // The certificate is read from the ServicePoint after the response, so an http
                // link with no TLS yields null and fails.
                X509Certificate certificate = request.ServicePoint.Certificate;

                if (certificate == null)
                {
                    return false;
                }
                
                var x509Certificate2 = new X509Certificate2(certificate);
                string cn = x509Certificate2.GetNameInfo(X509NameType.SimpleName, false);
                if (cn != uri.Host)
                {
                    return false;
                }

                bool result = ValidateCertificate(x509Certificate2);
                return result;
            }
                catch (Exception)
            {
                return false;
            }
        }

        private bool ValidateCertificate(X509Certificate2 cert)
        {
            // ChainTrust accepts the certificate only if its chain builds to a root the machine
            // trusts.
            X509CertificateValidator certificateValidator = X509CertificateValidator.ChainTrust;
            try
            {
                certificateValidator.Validate(cert);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Retries up to ten times, swallowing each failure, and returns null after the tenth. The
        /// extracted file overwrites any file of the same name in downloadFolder.
        /// </summary>
        private string Unzip(string zipFile)
        {
            const int retryTimes = 10;
            for (int index = 0; index < retryTimes; index++)
            {
                try
                {
                    ZipArchive archive = ZipFile.OpenRead(zipFile);

                    // Only the first entry is extracted; Name drops any directory part, so the
                    // file lands directly in downloadFolder.
                    string exeFile = archive.Entries[0].Name;
                    string exePath = Path.Combine(downloadFolder, exeFile);

                    ZipArchiveEntry exeEntry = archive.GetEntry(exeFile);
                    exeEntry.ExtractToFile(exePath, true);

                    return exePath;
                }
                catch
                {
                    // Just retry, until index reach to end of for loop
                }
            }

            return null;
        }

        private string GetChecksumOfFile(string file)
        {
            using (MD5 md5 = MD5.Create())
            {
                using (FileStream stream = File.OpenRead(file))
                {
                    // For example, hash bytes 0xAB and 0x01 become "AB-01" and then "ab01", the
                    // format GetChecksum compares against.
                    return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLower();
                }
            }
        }

        /// <summary>
        /// Any failure yields an empty string rather than an exception, so GetVersion and
        /// GetChecksum carry on with empty text.
        /// </summary>
        private async Task<string> ReadFile(string source)
        {
            try
            {
                return await client.DownloadStringTaskAsync(source);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
