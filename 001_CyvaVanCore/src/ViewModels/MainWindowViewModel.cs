/*
 * Drives the main window. The constructor creates the command set, navigates home at once, builds
 * the root profile tree, applies colours and skin from stored settings and loads the saved window
 * bounds. Each bound setter raises change notification and signals a subject throttled to 200 ms,
 * after which SaveWindowState writes the bounds back if they changed and meet the minimum size.
 * The getters clamp the bounds to the virtual screen. OnWindowStateChanged either runs a one-time
 * update check or, if an older process is found, disconnects and closes the application.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.Services;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.ModalDialog;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CyvaVan.Core.ViewModels
{
    public class MainWindowViewModel : ViewModelBase
    {
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private readonly ManageProfilesViewModel profilesManaging;

        private readonly IGraphingService graphingService;

        private readonly IAppCommonServices services;
        private readonly SoftwareUpdateService softwareUpdateService;

        private bool isHome;

        private double mainWindowTop;
        private double mainWindowLeft;
        private double mainWindowHeight;
        private double mainWindowWidth;

        private Subject<object> onWindowChanged = new Subject<object>();

        public MainWindowViewModel(IAppCommonServices appCommonServices, IGraphingService graphingWindowService, SoftwareUpdateService softwareUpdateService)
        {
            services = appCommonServices;
            this.graphingService = graphingWindowService;
            this.softwareUpdateService = softwareUpdateService;
            // Starts true and is cleared only by OnExit.
            KeepApplicationAlive = true;

            HomeCommand = new RelayCommand(NavigateHome);
            // Running the command at once makes Home the first page and sets IsHome.
            HomeCommand.Execute(null);
            AboutOpen = new RelayCommand(OnAbout);
            GraphingClick = new RelayCommand(OnGraphing);
            ConfigureClick = new RelayCommand(OnConfigure);
            ManageProfiles = new RelayCommand(OnManageProfiles);
            Settings = new RelayCommand(OnSettings);
            Devices = new RelayCommand(OnDevices);
            Profiles = new ObservableCollection<ProfileViewModel>();

            // Add Root Profile Directory
            var profileRoot = new ProfileViewModel(appCommonServices, ProfileType.Root, null, ProfileType.Root);
            // FillRootItem receives the ManageProfiles command, so that command has to be assigned
            // above before this call.
            profileRoot.FillRootItem(ManageProfiles, SelectProfile);
            Profiles.Add(profileRoot);
            profilesManaging = new ManageProfilesViewModel(profileRoot.Profiles, services, SelectProfile);

            var clinkSettings = services.AppSettings.ClinkSettings;

            services.Utils.ChangeTextColor(clinkSettings.TextColor);
            services.Utils.ChangeAccentColor(clinkSettings.AccentColor);
            appCommonServices.Utils.ChangeSkin(clinkSettings.Skin);

            // The backing fields keep the raw stored bounds, and clamping happens only in the
            // getters, so stored values stay unchanged until a setter overwrites them.
            var mainWindowSettings = services.AppSettings.ClinkSettings.MainWindow;

            mainWindowTop = mainWindowSettings.Top;
            mainWindowLeft = mainWindowSettings.Left;
            mainWindowHeight = mainWindowSettings.Height;
            mainWindowWidth = mainWindowSettings.Width;
            
            onWindowChanged = new Subject<object>();
            // Throttle waits until 200 ms pass with no new signal and then emits only the latest
            // one, so dragging the window produces one save. SaveWindowState then runs on the
            // throttle's scheduler thread, not the UI thread.
            onWindowChanged
                .Throttle(TimeSpan.FromMilliseconds(200))
                .Subscribe(SaveWindowState);
        }

        public ObservableCollection<ProfileViewModel> Profiles { get; private set; }

        public ICommand HomeCommand { get; set; }

        public ICommand AboutOpen { get; private set; }

        public ICommand GraphingClick { get; private set; }

        public ICommand ConfigureClick { get; private set; }

        public ICommand ManageProfiles { get; private set; }

        public ICommand Settings { get; private set; }

        public ICommand Devices { get; private set; }

        /// <summary>
        /// Each read builds a new command. Selecting a profile only sets CurrentProfile, and the
        /// parameter must not be null because its Id is read.
        /// </summary>
        public ICommand SelectProfile
        {
            get
            {
                return new RelayCommand<ProfileViewModel>((p) =>
                {
                    services.AppSettings.CurrentProfile = p.Id;
                });
            }
        }

        public bool KeepApplicationAlive { get; private set; }

        public bool IsUpdatesChecked { get; private set; }

        public bool IsHome
        {
            get { return isHome; }
            set { Set(ref isHome, value); }
        }

        public double Top
        {
            get
            {
                // Example: a stored Top of 2000 with a virtual screen height of 1080 returns 10,
                // which puts the window back on screen. Smaller and negative values pass through
                // unchanged.
                if (mainWindowTop >= SystemParameters.VirtualScreenHeight)
                {
                    return 10;
                }

                return mainWindowTop;
            }
            set { SetMainWindowProperty(ref mainWindowTop, value); }
        }

        public double Left
        {
            get
            {
                // Same rule as Top, but checked against the virtual screen width and falling back
                // to 20.
                if (mainWindowLeft >= SystemParameters.VirtualScreenWidth)
                {
                    return 20;
                }

                return mainWindowLeft;
            }
            set { SetMainWindowProperty(ref mainWindowLeft, value); }
        }

        public double Height
        {
            get
            {
                // Example: a stored 1500 on a 1080-high virtual screen reports 1080, while the
                // field keeps 1500 until the view sets it.
                if (mainWindowHeight <= SystemParameters.VirtualScreenHeight)
                {
                    return mainWindowHeight;
                }

                return SystemParameters.VirtualScreenHeight;
            }
            set { SetMainWindowProperty(ref mainWindowHeight, value); }
        }

        public double Width
        {
            get
            {
                // Capped the same way against the virtual screen width.
                if (mainWindowWidth <= SystemParameters.VirtualScreenWidth)
                {
                    return mainWindowWidth;
                }

                return SystemParameters.VirtualScreenWidth;
            }
            set { SetMainWindowProperty(ref mainWindowWidth, value); }
        }

        /// <summary>
        /// Also the threshold for SaveWindowState: sizes below 1024 by 768 are never written to
        /// settings.
        /// </summary>
        public double MinHeight
        {
            get { return 768; }
        }

        public double MinWidth
        {
            get { return 1024; }
        }

        public void OnExit()
        {
            KeepApplicationAlive = false;
            ServiceHelperUtil.TryStopService();
        }

        public void Close()
        {
            // Any exception from Disconnect is swallowed so that closing can go on.
            try
            {
                services.DataService.Disconnect();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The older-process check runs on every call. The update check is skipped only once a
        /// previous check has completed.
        /// </summary>
        public async Task OnWindowStateChanged()
        {
            if (!OlderVersionsCheckerHelper.IsOlderProcessRunning())
            {
                await EnsureUpdateChecked();
            }
            else
            {
                services.DataService.Disconnect();
                // The dialog task is not awaited, so CloseApplication runs right after the dialog
                // is requested.
                services.DialogService.ShowDialog("OldVersionDetected");
                services.Utils.CloseApplication();
            }
        }

        private void SaveWindowState(object obj)
        {
            var clinkSettings = services.AppSettings.ClinkSettings;

            // Saves only when some bound differs from the stored value, so a throttled signal with
            // no net change writes nothing.
            if (clinkSettings.MainWindow.Top != mainWindowTop ||
               clinkSettings.MainWindow.Left != mainWindowLeft ||
               clinkSettings.MainWindow.Height != mainWindowHeight ||
               clinkSettings.MainWindow.Width != mainWindowWidth)
            {
                // Example: 900 by 700 is skipped entirely, Top and Left included, because both
                // width and height must reach 1024 by 768.
                if (mainWindowHeight >= MinHeight && mainWindowWidth >= MinWidth)
                {
                    clinkSettings.MainWindow.Top = mainWindowTop;
                    clinkSettings.MainWindow.Left = mainWindowLeft;
                    clinkSettings.MainWindow.Height = mainWindowHeight;
                    clinkSettings.MainWindow.Width = mainWindowWidth;
                    // The changed object is assigned back through the AppSettings property setter.
                    services.AppSettings.ClinkSettings = clinkSettings;
                }
            }
        }

        /// <summary>
        /// Shared by the four bound setters. CallerMemberName supplies the property name, and only
        /// a real change, when Set returns true, signals the throttled saver.
        /// </summary>
        private void SetMainWindowProperty<T>(
            ref T field,
            T newValue = default(T),
            bool broadcast = false,
            [CallerMemberName] string propertyName = null)
        {
            if (Set(ref field, newValue, broadcast, propertyName))
            {
                onWindowChanged.OnNext(null);
            }
        }
        
        /// <summary>
        /// The flag is set only after CheckUpdate finishes without throwing, so a failed check is
        /// tried again on the next window state change.
        /// </summary>
        private async Task EnsureUpdateChecked()
        {
            if (IsUpdatesChecked == false)
            {
                await CheckUpdate();
                IsUpdatesChecked = true;
            }
        }

        private async Task CheckUpdate()
        {
            var needUpdate = await softwareUpdateService.CheckNeedUpdate();
            if (needUpdate)
            {
                ShowUpdateDialog();
            }
        }

        private void ShowUpdateDialog()
        {
            // The dialog gets a new CheckUpdateViewModel that uses the same update service, and
            // its task is not awaited.
            var vm = new CheckUpdateViewModel(services, softwareUpdateService);
            services.DialogService.ShowDialog("CheckForUpdates", vm);
        }

        private void NavigateHome()
        {
            services.Navigation.NavigateTo("Home");
            // IsHome changes only here and in OnConfigure, so opening dialogs leaves it as it is.
            IsHome = true;
        }
        
        private void OnAbout()
        {
            services.DialogService.ShowDialogAnyway("About");
        }

        private void OnGraphing()
        {
            this.graphingService.Toggle();
        }

        private void OnConfigure()
        {
            services.Navigation.NavigateTo("Configure");
            IsHome = false;
        }

        private void OnManageProfiles()
        {
            services.DialogService.ShowDialog("ManageProfiles", profilesManaging);
        }

        private void OnSettings()
        {
            services.DialogService.ShowDialog("Settings");
        }

        private void OnDevices()
        {
            services.DialogService.ShowDialog("Devices");
        }
    }
}
