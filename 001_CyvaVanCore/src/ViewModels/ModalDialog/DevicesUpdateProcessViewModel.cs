/*
 * Runs firmware updates on a list of devices one at a time inside a dialog, with retry, skip and
 * cancel. The constructor wraps each chosen item in a FirmwareUpdateableDeviceViewModel. All of
 * them share one strategy factory and one cancellation token, and the first device starts at once.
 * The view model then follows the active device's UpdateStatus. On Completed it moves to the next
 * device in list order, and on Cancelled it clears the active device. On any other value it only
 * re-announces ActiveDevice. Cancelling, from the command or from a confirmed close, trips the
 * shared token, so GetNextDevice returns null and the sequence stops.
 */
namespace CyvaVan.Core.ViewModels.ModalDialog
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.Remoting.Lifetime;
    using System.Threading;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Threading;
    using Common.DevicesDefinitions.Common;
    using CyvaVan.Core.Services;
    using CyvaVan.Core.Services.Update.Devices;
    using CyvaVan.Core.ViewModels.Interfaces;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;

    public class DevicesUpdateProcessViewModel : ViewModelBase, ICancelConfirmation
    {
        private readonly IAppCommonServices appCommonServices;

        /// <summary>
        /// One source for the whole run; its token reaches every update strategy through the
        /// factory and is checked by GetNextDevice before advancing.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource;

        private readonly CollectionViewSource devicesViewSource;

        private readonly string path;

        private FirmwareUpdateableDeviceViewModel activeDevice;

        public DevicesUpdateProcessViewModel(IAppCommonServices services, DeviceViewModelsPool devicePool, List<BaseDevicesItemViewModel> deviceItemsToUpdate, string path = null)
        {
            this.appCommonServices = services;

            this.Title = services.StringProvider.GetString("DevicesUpdateProcess.Title");
            this.path = path;

            this.cancellationTokenSource = new CancellationTokenSource();
            var deviceUpdateStrategyFactory = new DeviceUpdateStrategyFactory(
                devicePool,
                this.cancellationTokenSource.Token);
            var devices =
                deviceItemsToUpdate.Select(d => new FirmwareUpdateableDeviceViewModel(d, deviceUpdateStrategyFactory))
                    .ToList();

            this.devicesViewSource = new CollectionViewSource() { Source = devices };
            // The list must not be empty, since First throws otherwise; the update starts here,
            // before the commands are created.
            this.RunUpdateForCurrent(devices.First(), path);

            this.Retry = new RelayCommand(this.OnRetry);
            this.Skip = new RelayCommand(this.OnSkip);
            this.Cancel = new RelayCommand(this.OnCancel);
        }

        public RelayCommand Retry { get; private set; }

        public RelayCommand Skip { get; private set; }

        public RelayCommand Cancel { get; private set; }

        public string Title { get; set; }

        public ICollectionView Devices
        {
            get
            {
                return this.devicesViewSource.View;
            }
        }

        public FirmwareUpdateableDeviceViewModel ActiveDevice
        {
            get
            {
                return this.activeDevice;
            }

            private set
            {
                this.Set(ref this.activeDevice, value);
            }
        }

        /// <summary>
        /// Asks the user only while a device is active; if they decline, returns false and nothing
        /// is cancelled. With no active device, or after agreement, the token is cancelled and true
        /// is returned. The dialog result is waited on synchronously.
        /// </summary>
        public bool CancelConfirmed()
        {
            if (this.ActiveDevice != null)
            {
                var title =
                    this.appCommonServices.StringProvider.GetString(
                        "CancelMessageBox.DefaultTitle");
                var viewModel =
                    new CancelMessageBoxViewModel(
                        "DevicesUpdateProcess.CancelConfirmation",
                        title);
                if (!this.appCommonServices.DialogService.ShowDialog(
                        CancelMessageBoxViewModel.DialogKey,
                        viewModel).GetAwaiter().GetResult())
                {
                    return false;
                }
            }

            this.cancellationTokenSource.Cancel();
            return true;
        }

        /// <summary>
        /// Moves the status subscription from the old device to the new one, so a finished device
        /// can no longer drive the sequence; passing null ends the run.
        /// </summary>
        private void RunUpdateForCurrent(FirmwareUpdateableDeviceViewModel device, string path)
        {
            if (this.activeDevice != null)
            {
                this.activeDevice.PropertyChanged -= this.ActiveDevicePropertyChanged;
            }

            this.ActiveDevice = device;

            if (this.activeDevice != null)
            {
                // If the current screen shows the device about to be updated, matched by serial
                // number, navigation goes back from it first.
                var deviceViewModel =
                    this.appCommonServices.Navigation.GetCurrentDeviceViewModel() as
                    ExpandableDeviceViewModelBase;
                if (deviceViewModel != null)
                {
                    DeviceInstance instance = deviceViewModel.InstanceKey;
                    if (instance.SerialNumber == this.activeDevice.Device.InstanceKey.SerialNumber)
                    {
                        this.appCommonServices.Navigation.GoBack();
                    }
                }

                // Subscribing before StartUpdate means status changes raised while it starts are
                // not missed.
                this.activeDevice.PropertyChanged += this.ActiveDevicePropertyChanged;
                this.activeDevice.StartUpdate(path);
            }
        }

        private void ActiveDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FirmwareUpdateableDeviceViewModel.UpdateStatus))
            {
               // Handling runs on the UI dispatcher because the next step changes the bound
               // ActiveDevice and may navigate.
               Application.Current.Dispatcher.Invoke(() =>
               {
                   if (this.activeDevice.UpdateStatus == DeviceUpdateStatus.Completed)
                   {
                       this.RunUpdateForCurrent(this.GetNextDevice(), this.path);
                   }
                   else if (this.activeDevice.UpdateStatus == DeviceUpdateStatus.Cancelled)
                   {
                       this.RunUpdateForCurrent(null, this.path);
                   }
                   else
                   {
                       this.RaisePropertyChanged(() => this.ActiveDevice);
                   }
               });
            }
        }

        /// <summary>
        /// Example: with three devices and the second active, IndexOf gives 1, so index 2 returns
        /// the third; with the third active, index 3 equals Count and null ends the run. Once the
        /// token is cancelled it always returns null.
        /// </summary>
        private FirmwareUpdateableDeviceViewModel GetNextDevice()
        {
            if (!this.cancellationTokenSource.Token.IsCancellationRequested)
            {
                var devices = this.Devices.Cast<FirmwareUpdateableDeviceViewModel>().ToList();
                var index = devices.IndexOf(this.activeDevice) + 1;
                if (index < devices.Count)
                {
                    return devices[index];
                }
            }

            return null;
        }

        private void OnRetry()
        {
            if (this.ActiveDevice == null)
            {
                return;
            }

            // Status is reset to None before the same device starts again with the same path.
            this.activeDevice.UpdateStatus = DeviceUpdateStatus.None;
            this.activeDevice.StartUpdate(this.path);
        }

        private void OnSkip()
        {
            if (this.ActiveDevice == null)
            {
                return;
            }

            // The skipped device is told first, then the next one in order starts, or the run ends
            // if none is left.
            this.ActiveDevice.Skip();
            this.RunUpdateForCurrent(this.GetNextDevice(), this.path);
        }

        private void OnCancel()
        {
            // The token is cancelled first, so a Completed status that still arrives will not
            // advance to another device.
            this.cancellationTokenSource.Cancel();
            if (this.ActiveDevice != null)
            {
                this.ActiveDevice.Cancel();
            }
        }
    }
}
