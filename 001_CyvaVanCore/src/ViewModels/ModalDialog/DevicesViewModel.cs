/*
 * Builds the list of entries shown in the devices dialog from the device view model pool. It takes
 * one entry for each DRAM LED RGB pro color sensor found under DRAM LED devices, plus one entry
 * for each pool device that reports a firmware or bootloader version. The whole list is rebuilt,
 * disposing the old entries first, whenever the pool's collection changes or a new DRAM LED RGB
 * pro color sensor is registered. Each rebuild also recalculates CanCheckForUpdates. The
 * CheckUpdates command queries every firmware-updateable entry, then opens either the update
 * dialog, which receives this view model, or a message saying no update is available.
 */
namespace CyvaVan.Core.ViewModels.ModalDialog
{
    using CyvaVan.Core.Services;
    using CyvaVan.Core.Services.Update.Devices;
    using CyvaVan.Core.Utils;
    using CyvaVan.Core.ViewModels.Dram;
    using CyvaVan.Core.ViewModels.Sensors;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Windows.Input;

    public class DevicesViewModel : ViewModelBase
    {
        /// <summary>
        /// Devices exposes this collection's Data directly, so clearing or adding to Data is
        /// exactly what the bound view sees.
        /// </summary>
        private readonly CyvaVanSortedCollection<BaseDevicesItemViewModel> devicesCollections = new CyvaVanSortedCollection<BaseDevicesItemViewModel>();
        private readonly IAppCommonServices services;
        private readonly DeviceViewModelsPool devicePool;
        private bool canCheckForUpdates;

        public DevicesViewModel(IAppCommonServices appCommonServices, DeviceViewModelsPool devices)
        {
            this.devicePool = devices;
            this.services = appCommonServices;
            this.CheckUpdates = new RelayCommand(this.OnCheckUpdates);
            this.Title = this.services.StringProvider.GetString("Devices.Title");
            // Any change to the pool's device collection, whatever its action, causes a full
            // rebuild rather than an incremental update of the entries.
            this.devicePool.Devices.CollectionChanged += this.Devices_CollectionChanged;
            this.devicesCollections.AddRange(this.GetData());

            // Other newly registered sensor types are filtered out here and cause no rebuild.
            SensorViewModelPool.Instance.OnNewSensorRegistered
                .Where(s => s is DramLedRgbProColorSensorViewModel)
                .Subscribe(this.OnNewSensorRegistered);
        }

        public string Title { get; set; }

        public ICommand CheckUpdates { get; private set; }

        public ObservableCollection<BaseDevicesItemViewModel> Devices => this.devicesCollections.Data;

        public bool CanCheckForUpdates
        {
            get
            {
                return this.canCheckForUpdates;
            }

            private set
            {
                // MvvmLight's Set raises PropertyChanged only when the new value differs from the
                // stored one.
                this.Set(ref this.canCheckForUpdates, value);
            }
        }

        private async void OnCheckUpdates()
        {
            bool hasUpdates = false;

            // Devices are checked one after another, each awaited before the next starts.
            foreach (var device in this.Devices.Where(d => d.IsFirmwareUpdateable))
            {
                // The |= keeps the flag true once any device reports an update, so results of
                // false, true, false give true.
                hasUpdates |= await FirmwareUpdateDownloader.CheckForFirmwareUpdate(device);
            }

            if (hasUpdates)
            {
                this.ShowUpdateDialog();
            }
            else
            {
                this.ShowNoUpdateAvailable();
            }
        }

        private void Devices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.ReloadData();
        }

        private void OnNewSensorRegistered(ISensorViewModel sensor)
        {
            this.ReloadData();
        }

        private void ReloadData()
        {
            // Entries are recreated from scratch on every rebuild, so the old ones are disposed
            // before the collection is cleared.
            foreach (var disposable in this.devicesCollections.Data)
            {
                disposable.Dispose();
            }

            this.devicesCollections.Data.Clear();

            this.devicesCollections.AddRange(this.GetData());
        }

        /// <summary>
        /// Message box informing that no update is available
        /// </summary>
        private void ShowNoUpdateAvailable()
        {
            var msg = new InfoMessageBoxViewModel(this.services.StringProvider.GetString("CheckDevicesUpdates.NoUpdateAvailable"), this.services.StringProvider.GetString("CheckDevicesUpdates.CheckForUpdates"));

            this.services.DialogService.ShowDialog(InfoMessageBoxViewModel.DialogKey, msg);
        }

        /// <summary>
        /// Message box asking if user is interested with updates
        /// </summary>
        private void ShowUpdateDialog()
        {
            CheckDevicesUpdatesViewModel dialog = new CheckDevicesUpdatesViewModel(this.services, this);

            this.services.DialogService.ShowDialog("CheckDevicesUpdates", dialog);
        }

        private IEnumerable<BaseDevicesItemViewModel> GetData()
        {
            // Each DRAM LED RGB pro color sensor becomes its own entry. For example, a DRAM LED
            // group holding two modules with one such sensor each yields two entries.
            var ledDevices = this.devicePool.Devices.OfType<DramLedsViewModel>()
                .SelectMany(d => d.Devices)
                .SelectMany(d => d.Sensors.OfType<DramLedRgbProColorSensorViewModel>())
                .Select(s => new DramLedSensorDevicesItemViewModel(s.ParentDevice, s))
                .ToList();

            // A DramLedsViewModel itself appears here only if it also implements one of the
            // version interfaces.
            var firmwareDevices = this.devicePool.Devices.Where(d => d is IContainsFirmwareVersion || d is IContainsBootloaderVersion)
                .Select(d => new DeviceDevicesItemViewModel(d))
                .ToList();

            var allDevices = new List<BaseDevicesItemViewModel>();
            // LED sensor entries are added before firmware device entries.
            allDevices.AddRange(ledDevices);
            allDevices.AddRange(firmwareDevices);

            // Recalculated as a side effect of every GetData call, including the one in the
            // constructor.
            this.CanCheckForUpdates = allDevices.Any(vm => vm.IsFirmwareUpdateable == true);

            return allDevices;
        }
    }
}
