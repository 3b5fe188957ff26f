/*
 * Backs the About dialog: title, application version, OS name and build, external links, and
 * update checking. It subscribes to the software update service's status and percentage events and
 * raises change notices for UpdateViewType and Percentage, which are computed on every read. The
 * update check disables its own command until the awaited check completes, then starts the update
 * or shows an info dialog depending on the resulting status. Cancel, retry and cancel-retry
 * forward directly to the service. The OS text is read once from the Windows registry in the
 * constructor.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Core.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;

namespace CyvaVan.Core.ViewModels.ModalDialog
{
    public class AboutViewModel : ViewModelBase
    {
        #region Enums

        /// <summary>
        /// Collapses the service's many statuses into the three states the view shows.
        /// </summary>
        public enum SoftwareUpdateViewType
        {
            Idle,
            Downloading,
            Error
        }

        #endregion


        #region Fields
        private readonly IAppCommonServices commonServices;
        /// <summary>
        /// Starts true so that the check command can run as soon as the dialog opens.
        /// </summary>
        private bool isCheckUpdatesEnabled = true;
        #endregion

        #region Constructor

        public AboutViewModel(IAppCommonServices appServices, SoftwareUpdateService softwareUpdateService)
        {
            commonServices = appServices;
            SoftwareUpdateService = softwareUpdateService;
            // Both handlers only raise change notices, because UpdateViewType and Percentage have
            // no backing fields.
            SoftwareUpdateService.StatusChanged += SoftwareUpdateService_StatusChanged;
            SoftwareUpdateService.PercentageChanged += SoftwareUpdateService_PercentageChanged;

            Title = commonServices.StringProvider.GetString("About.Title");
            // Joins the localized label and the service's current version with a single space.
            Version = string.Join(" ", commonServices.StringProvider.GetString("About.Version"), softwareUpdateService.CurrentVersion);
            SupportUrl = "http://support.examplevendor.example";
            HomePageUrl = "http://www.examplevendor.example/";
            FacebookUrl = "https://www.facebook.com/ExampleVendor";
            ForumUrl = "http://forum.examplevendor.example/forums/forumdisplay.php?f=209";
            YoutubeUrl = "https://www.youtube.com/user/ExampleVendor";
            TwitterUrl = "https://twitter.com/ExampleVendor";

            CheckUpdatesAvailable = new RelayCommand(OnCheckUpdatesAvailable, CheckUpdatesAvailableCanExecute);
            CancelDownloading = new RelayCommand(OnCancelDownloading);
            CancelRetry = new RelayCommand(OnCancelRetry);
            Retry = new RelayCommand(OnRetry);

            // Each link command passes its URL to Process.Start.
            SupportLink = new RelayCommand(() => Process.Start(new ProcessStartInfo(SupportUrl)));
            HomePageLink = new RelayCommand(() => Process.Start(new ProcessStartInfo(HomePageUrl)));
            FacebookLink = new RelayCommand(() => Process.Start(new ProcessStartInfo(FacebookUrl)));
            ForumLink = new RelayCommand(() => Process.Start(new ProcessStartInfo(ForumUrl)));
            YoutubeLink = new RelayCommand(() => Process.Start(new ProcessStartInfo(YoutubeUrl)));
            TwitterLink = new RelayCommand(() => Process.Start(new ProcessStartInfo(TwitterUrl)));
            // Runs last, after commonServices is assigned, because it uses the string provider for
            // the build label.
            InitWindowsVersion();

        }

        void SoftwareUpdateService_StatusChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(()=>UpdateViewType);
        }

        void SoftwareUpdateService_PercentageChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(()=>Percentage);
        }

        #endregion

        #region Public

        public SoftwareUpdateService SoftwareUpdateService
        {
            get;
            private set;
        }

        public SoftwareUpdateViewType UpdateViewType
        {
            get
            {
                // Downloading maps to Downloading and the four error statuses map to Error; every
                // other status, including Available and LatestVersion, maps to Idle.
                switch (SoftwareUpdateService.Status)
                {
                    case SoftwareUpdateStatus.Downloading:
                        return SoftwareUpdateViewType.Downloading;
                    case SoftwareUpdateStatus.ErrorChecking:
                    case SoftwareUpdateStatus.ErrorDownloading:
                    case SoftwareUpdateStatus.ErrorServerVerifying:
                    case SoftwareUpdateStatus.ErrorVerifying:
                        return SoftwareUpdateViewType.Error;
                    default:
                        return SoftwareUpdateViewType.Idle;
                }
            }
        }

        public int Percentage
        {
            get
            {
                return SoftwareUpdateService.Percentage;
            }
        }

        /// <summary>
        /// Set only in the constructor, so it raises no change notice.
        /// </summary>
        public string Title
        {
            get;
            set;
        }
        public string Version
        {
            get;
            set;
        }

        public string SupportUrl
        {
            get;
            private set;
        }

        public string HomePageUrl
        {
            get;
            private set;
        }

        public string FacebookUrl
        {
            get;
            private set;
        }

        public string ForumUrl
        {
            get;
            private set;
        }

        public string YoutubeUrl
        {
            get;
            private set;
        }

        public string TwitterUrl
        {
            get;
            private set;
        }

        public string OsVersion
        {
            get;
            private set;
        }

        public string OsBuild
        {
            get;
            private set;
        }


        public RelayCommand CheckUpdatesAvailable
        {
            get;
            private set;
        }
        
        public ICommand CancelDownloading
        {
            get;
            private set;
        }

        public ICommand Retry
        {
            get;
            private set;
        }

        public ICommand CancelRetry
        {
            get;
            private set;
        }

        public ICommand SupportLink
        {
            get;
            private set;
        }

        public ICommand HomePageLink
        {
            get;
            private set;
        }

        public ICommand FacebookLink
        {
            get;
            private set;
        }

        public ICommand ForumLink
        {
            get;
            private set;
        }

        public ICommand YoutubeLink
        {
            get;
            private set;
        }

        public ICommand TwitterLink
        {
            get;
            private set;
        }

        #endregion

        #region Private

        private bool IsCheckUpdatesEnabled
        {
            get
            {
                return isCheckUpdatesEnabled;
            }
            set
            {
                // Raising CanExecuteChanged after each change keeps the bound button's enabled
                // state in step with the flag.
                Set(ref isCheckUpdatesEnabled, value);
                CheckUpdatesAvailable.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Disabling the command first blocks a second check from starting while this one is
        /// awaited.
        /// </summary>
        private async void OnCheckUpdatesAvailable()
        {
            IsCheckUpdatesEnabled = false;

            await SoftwareUpdateService.CheckLatestVersion();

            // Only Available, LatestVersion and ErrorChecking lead to an action; for any other
            // status the check ends without feedback.
            switch (SoftwareUpdateService.Status)
            {
                case SoftwareUpdateStatus.Available:
                    SoftwareUpdateService.OnUpdate();
                    break;
                case SoftwareUpdateStatus.LatestVersion:
                    ShowUpdatesInfoDialog("CheckUpdates.LatestVersion");
                    break;
                case SoftwareUpdateStatus.ErrorChecking:
                    ShowUpdatesInfoDialog("CheckUpdates.ErrorChecking");
                    break;
            }

            // Re-enabled only after the status has been handled, so the button stays off for the
            // whole check.
            IsCheckUpdatesEnabled = true;
        }

        private void OnCancelDownloading()
        {
            SoftwareUpdateService.CancelDownloading();
        }

        private void OnCancelRetry()
        {
            // Resets the service, which takes UpdateViewType out of Error.
            SoftwareUpdateService.Reset();
        }
        
        private void OnRetry()
        {
            // Restarts the same update path that an Available status starts.
            SoftwareUpdateService.OnUpdate();
        }

        private void ShowUpdateAvailableDialog()
        {
            var viewModel = new UpdatesAvailableViewModel(commonServices, SoftwareUpdateService);

            commonServices.DialogService.ShowDialog("UpdatesAvailable", viewModel);
        }

        /// <summary>
        /// Looks up the message and the shared title through the string provider and shows them in
        /// the common info message box.
        /// </summary>
        private void ShowUpdatesInfoDialog(string messageKey)
        {
            var title = commonServices.StringProvider.GetString("CheckUpdates.DefaultTitle");
            var viewModel = new InfoMessageBoxViewModel(commonServices.StringProvider.GetString(messageKey), title);
            commonServices.DialogService.ShowDialog(InfoMessageBoxViewModel.DialogKey, viewModel);
        }

        private bool CheckUpdatesAvailableCanExecute()
        {
            return IsCheckUpdatesEnabled;
        }

        /// <summary>
        /// Values are read from the standard Windows NT CurrentVersion key; if the key cannot be
        /// opened, OsVersion and OsBuild stay null rather than empty.
        /// </summary>
        private void InitWindowsVersion()
        {
            
           var rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
           if (rk != null)
           {
               var productName = rk.GetValue("ProductName");
               var releaseId = rk.GetValue("ReleaseId");
               var currentBuild = rk.GetValue("CurrentBuild");
               var ubr = rk.GetValue("UBR");
               if (productName != null)
               {
                   OsVersion = productName.ToString();
                   if (releaseId != null)
                   {
                       // ProductName P and ReleaseId R give "P R"; ReleaseId is ignored when
                       // ProductName is missing.
                       OsVersion = OsVersion + " "+ releaseId.ToString();
                   }
               }
               else
               {
                   OsVersion = string.Empty;
               }
               
               if (currentBuild != null)
               {
                   OsBuild = commonServices.StringProvider.GetString("About.OSBuild") + " " + currentBuild;
                   if (ubr != null)
                   {
                       // Build 19041 with UBR 1 gives the localized label, a space, then
                       // "19041.1"; UBR is skipped when CurrentBuild is missing.
                       OsBuild = OsBuild + "."+ ubr;
                   }
               }
               else
               {
                   OsBuild = string.Empty;
               }

               
           }
        }

        #endregion

    }
}
