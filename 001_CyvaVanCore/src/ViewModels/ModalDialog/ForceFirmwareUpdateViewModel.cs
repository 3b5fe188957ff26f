/*
 * Backs the force-firmware-update dialog for one device row. The user either selects the server
 * option or picks a local file, restricted by the row's firmware filter. Create builds the
 * instance and starts a check for an available firmware version without waiting for it. GetUpdater
 * turns the current choice into an action that runs the row's FirmwareUpdate command. If no server
 * choice is made and the file is missing, it shows a not-found message and returns null instead.
 */
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Core.Services;
using CyvaVan.Core.Services.Update.Devices;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace CyvaVan.Core.ViewModels.ModalDialog
{
    public class ForceFirmwareUpdateViewModel : ViewModelBase
    {
        private readonly BaseDevicesItemViewModel devicesItem;
        private readonly IAppCommonServices appCommonServices;
        private bool isServerChecked = false;

        public string Filter { get; private set; }

        private string filePath = String.Empty;

        public string Title { get; set; }
        public BaseDevicesItemViewModel DevicesItem => devicesItem;
        public string FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                Set(ref filePath, value);
            }
        }

        public bool IsServerChecked
        {
            get
            {
                return isServerChecked;
            }
            set
            {
                Set(ref isServerChecked, value);
            }
        }

        /// <summary>
        /// The constructor is private, so Create is the only way to get an instance, and every
        /// instance starts its server check there.
        /// </summary>
        private ForceFirmwareUpdateViewModel(IAppCommonServices services, BaseDevicesItemViewModel devicesItem)
        {
            this.appCommonServices = services;
            this.Title = services.StringProvider.GetString("ForceFirmwareUpdate.Title");
            this.IsServerChecked = false;
            this.devicesItem = devicesItem;
            this.Filter = devicesItem.GetFilter();
        }

        public static ForceFirmwareUpdateViewModel Create(IAppCommonServices services, BaseDevicesItemViewModel devicesItem)
        {
            var instance = new ForceFirmwareUpdateViewModel(services, devicesItem);
            // The check is not awaited. Create returns before it finishes, and any available
            // version found is set on the row later.
            FirmwareUpdateDownloader.CheckForFirmwareUpdate(devicesItem).ConfigureAwait(false);

            return instance;
        }

        public Action GetUpdater()
        {
            // The server choice wins over any file path and makes the command run with a null
            // path.
            if (isServerChecked)
            {
                return () => { devicesItem.FirmwareUpdate.Execute(null); };
            }
            
            // File.Exists is false for the initial empty path, so an untouched dialog without the
            // server option ends in the not-found message.
            if (File.Exists(filePath))
            {
                return () => { devicesItem.FirmwareUpdate.Execute(filePath); };
            }
            else
            {
                // Raises a change for FilePath even though its value is unchanged, so bindings on
                // it read it again.
                RaisePropertyChanged(() => FilePath);
                ShowNoUpdateAvailable();
            }

            // Callers receive null when there is nothing to run and the user has already been told
            // why.
            return null;
        }

        void ShowNoUpdateAvailable()
        {
            InfoMessageBoxViewModel viewModel = new InfoMessageBoxViewModel(
                this.appCommonServices.StringProvider.GetString("FileNotFoundMsg"),
                this.appCommonServices.StringProvider.GetString("FileNotFound")
                );

            this.appCommonServices.DialogService.ShowDialog(InfoMessageBoxViewModel.DialogKey, viewModel);
        }

    }
}
