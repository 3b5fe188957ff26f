/*
 * Backs the dialog that checks for device firmware updates. Its title comes from the string
 * provider, and its UpdateAll command opens the update process dialog for those listed devices
 * that have a firmware update.
 */
using System.Linq;
using System.Windows.Input;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Core.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CyvaVan.Core.ViewModels.ModalDialog
{
    public class CheckDevicesUpdatesViewModel : ViewModelBase
    {
        private readonly DevicesViewModel devicesViewModel;
        private readonly IAppCommonServices appCommonServices;

        public CheckDevicesUpdatesViewModel(IAppCommonServices services, DevicesViewModel devicesViewModel)
        {
            appCommonServices = services;
            this.devicesViewModel = devicesViewModel;

            Title = services.StringProvider.GetString("CheckUpdates.Title");

            UpdateAll = new RelayCommand(OnUpdate);
        }

        public string Title { get; set; }

        public ICommand UpdateAll { get; private set; }

        private void OnUpdate()
        {
            // ToList takes a snapshot, so devices that gain or lose an update afterwards do not
            // change the set handed to the process dialog. The dialog still opens when the list is
            // empty.
            var updateableItems = devicesViewModel.Devices.Where(d => d.HasFirmwareUpdate).ToList();
            var updateProcessViewModel = new DevicesUpdateProcessViewModel(appCommonServices, ViewModelLocator.DeviceViewModelsPool, updateableItems);
            appCommonServices.DialogService.ShowDialog("DevicesUpdateProcess", updateProcessViewModel);
        }
    }
}
