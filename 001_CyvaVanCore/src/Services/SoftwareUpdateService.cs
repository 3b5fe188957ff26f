/*
 * Checks for and installs application updates. CheckNeedUpdate or CheckLatestVersion reads a
 * version from the FileDownloader, compares it with this assembly's version and sets Status.
 * OnUpdate then empties the local update folder, downloads and verifies the installer, and starts
 * it. The constructor gives the FileDownloader two callbacks: one writes Percentage, the other
 * translates the downloader's states into Status, so Status moves to Downloading, Done or an error
 * while DownloadFile runs. Every Status or Percentage assignment raises StatusChanged or
 * PercentageChanged, even when the value does not change.
 */
namespace CyvaVan.Core.Services
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Threading.Tasks;
    using CyvaVan.Common.Shared.Utils;
    using CyvaVan.Core.Services.Update;

    public class SoftwareUpdateService
    {
        private const string VersionFile = "Update.txt";
        private const string ChecksumFile = "Checksum.txt";
        private const string InstallerFile = "Elmetec-LINK-Installer-v{0}.zip";

        private readonly IAppSettings appSettings;
        private readonly FileDownloader fileDownloader;
        private SoftwareUpdateStatus status;
        private int percentage;

        public SoftwareUpdateService(IAppSettings settings)
        {
            this.appSettings = settings;
            // The lambda routes download progress through the public Percentage setter, so each
            // report raises PercentageChanged; status reports go to FileDownloaderStatusChanged.
            this.fileDownloader = new FileDownloader(FileType.Software, InstallerFile, VersionFile, ChecksumFile, i => this.Percentage = i, this.FileDownloaderStatusChanged);
        }

        public event EventHandler StatusChanged;
        public event EventHandler PercentageChanged;

        #region properties

        public bool IsNeverCheckUpdates
        {
            get { return this.appSettings.IsNeverCheckUpdates; }

            set { this.appSettings.IsNeverCheckUpdates = value; }
        }

        public Version CurrentVersion
        {
            get
            {
                // Read from the assembly that contains this class, so it changes only when that
                // assembly's version does.
                var infoVersion = typeof(SoftwareUpdateService).Assembly.GetName().Version;

                return infoVersion;
            }
        }

        public Version LatestVersion { get; private set; }

        public SoftwareUpdateStatus Status
        {
            get
            {
                return this.status;
            }

            private set
            {
                this.status = value;
                this.OnStatusChanged();
            }
        }

        public int Percentage
        {
            get
            {
                return this.percentage;
            }

            set
            {
                this.percentage = value;
                this.OnPercentageChanged();
            }
        }

        #endregion

        /// <summary>
        /// Returns false without contacting the downloader when IsNeverCheckUpdates is set;
        /// otherwise it is true only when CheckLatestVersion ends in Available.
        /// </summary>
        public async Task<bool> CheckNeedUpdate()
        {
            if (this.IsNeverCheckUpdates) return false;
            await this.CheckLatestVersion();
            return this.Status == SoftwareUpdateStatus.Available;
        }

        /// <summary>
        /// Callers cannot await this async void method. Percentage is reset first, and the update
        /// folder is created or emptied so the download lands in an empty folder.
        /// </summary>
        public async void OnUpdate()
        {
            this.Percentage = 0;

            string tempDirectoryPath = UtilFunctions.GetSoftwareUpdateFolderPath();
            if (!Directory.Exists(tempDirectoryPath))
                Directory.CreateDirectory(tempDirectoryPath);
            else
                ClearDirectory(tempDirectoryPath);

            string fileToRun = await this.fileDownloader.DownloadFile();
            // The installer runs only when the path is non-blank and verification has moved Status
            // to Done; after a cancel or any error the folder is emptied again.
            if (!String.IsNullOrWhiteSpace(fileToRun) && this.status == SoftwareUpdateStatus.Done)
            {
                this.Run(fileToRun);
            }
            else
                ClearDirectory(tempDirectoryPath);
            
        }

        /// <summary>
        /// A WebException gives ErrorChecking and leaves LatestVersion at its earlier value; other
        /// exceptions are not caught here.
        /// </summary>
        public async Task CheckLatestVersion()
        {
            try
            {
                var latestVersion = await this.GetLatestVersionAsync();
                this.LatestVersion = latestVersion;
                // An update is offered only when the local version is strictly lower. An equal or
                // newer local version gives LatestVersion.
                this.Status = this.CurrentVersion != null && this.CurrentVersion < this.LatestVersion ? SoftwareUpdateStatus.Available : SoftwareUpdateStatus.LatestVersion;
            }
            catch (WebException)
            {
                this.Status = SoftwareUpdateStatus.ErrorChecking;
            }

            // Unparseable version text makes LatestVersion null. The comparison above then yields
            // LatestVersion, because any Version compares greater than null, so this second
            // assignment turns it into ErrorChecking and StatusChanged fires twice.
            if (this.LatestVersion == null)
            {
                this.Status = SoftwareUpdateStatus.ErrorChecking;
            }
        }

        public void CancelDownloading()
        {
            this.fileDownloader.CancelDownloading();
        }

        public void Reset()
        {
            this.Status = SoftwareUpdateStatus.Unknown;
        }

        protected async Task<Version> GetLatestVersionAsync()
        {
            var content = await this.fileDownloader.GetVersion();
            // A failed parse leaves version null; for example "1.2.3" gives 1.2.3, while blank or
            // other text gives null.
            Version.TryParse(content, out Version version);
            return version;
        }

        protected void OnStatusChanged()
        {
            this.StatusChanged?.Invoke(this, new EventArgs());
        }

        protected void OnPercentageChanged()
        {
            this.PercentageChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Calls Process.Start with the -simple argument up to ten times, with no pause between
        /// tries, and stops at the first call that does not throw. After ten failures it returns
        /// without reporting anything.
        /// </summary>
        private void Run(string file)
        {
            int tryCount = 10;
            while (tryCount > 0)
            {
                try
                {
                    Process.Start(file, "-simple");
                    break;
                }
                catch
                {
                    tryCount--;
                }
            }
        }

        /// <summary>
        /// A cancelled download returns Status to Available, the same state CheckLatestVersion
        /// reports before a download. Downloader states not listed here leave Status unchanged.
        /// </summary>
        private void FileDownloaderStatusChanged(FileDownloaderStatus s)
        {
            switch (s)
            {
                case FileDownloaderStatus.DownloadingStarted:
                    this.Status = SoftwareUpdateStatus.Downloading;
                    break;
                case FileDownloaderStatus.DownloadingError:
                    this.Status = SoftwareUpdateStatus.ErrorDownloading;
                    break;
                case FileDownloaderStatus.DownloadingCancelled:
                    this.Status = SoftwareUpdateStatus.Available;
                    break;
                case FileDownloaderStatus.VerificationError:
                    this.Status = SoftwareUpdateStatus.ErrorVerifying;
                    break;
                case FileDownloaderStatus.VerificationServerError:
                    this.Status = SoftwareUpdateStatus.ErrorServerVerifying;
                    break;
                case FileDownloaderStatus.VerificationFinished:
                    this.Status = SoftwareUpdateStatus.Done;
                    break;
            }
        }

        
        /// <summary>
        /// Deletes files first, then subfolders recursively. Any exception ends the work and is
        /// swallowed, so the folder may be left partly cleared.
        /// </summary>
        private void ClearDirectory(string path)
        {
            try
            {
                DirectoryInfo directory = new DirectoryInfo(path);
                foreach(FileInfo file in directory.GetFiles())
                {
                    file.Delete();
                }
                foreach(DirectoryInfo subDirectory in directory.GetDirectories())
                {
                    subDirectory.Delete(true);
                }
            }
            catch { }
        }
    }
}
