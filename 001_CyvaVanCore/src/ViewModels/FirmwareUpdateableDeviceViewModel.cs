/*
 * Wraps a device list item for the firmware update flow and exposes its update status and progress
 * for binding. The constructor gets an update strategy from the factory and passes it callbacks
 * that write UpdateStatus and ProgressPercents. It also subscribes to the strategy's completion
 * event and to the item's property changes. StartUpdate, Skip and Cancel forward to that strategy.
 * When the strategy reports completion, the wrapped item is replaced by a fresh item built from
 * the returned device, and a change of Device is raised so bindings pick up the new item.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CyvaVan.Core.Services.Update.Devices;
using CyvaVan.Core.ViewModels.ModalDialog;
using GalaSoft.MvvmLight;

namespace CyvaVan.Core.ViewModels
{
    /// <summary>
    /// Wrapper view model, which allows to perform update operations and sets status to it.
    /// </summary>
    public class FirmwareUpdateableDeviceViewModel : ViewModelBase
    {
        private readonly DeviceUpdateStrategyBase deviceUpdateStrategy;
        private BaseDevicesItemViewModel devicesItem;
        private DeviceUpdateStatus updateStatus;
        private int progressPercents;

        public FirmwareUpdateableDeviceViewModel(BaseDevicesItemViewModel devicesItem, DeviceUpdateStrategyFactory factory)
        {
            // The strategy reports back only through these two callbacks. Both go through Set, so
            // a repeated value raises no change notification.
            deviceUpdateStrategy = factory.GetStrategy(devicesItem, SetStatus, progress => ProgressPercents = progress);
            this.devicesItem = devicesItem;

            deviceUpdateStrategy.FirmwareUpdateCompleted += DeviceUpdateStrategy_DeviceUpdateCompleted;
            this.devicesItem.PropertyChanged += DevicesItem_PropertyChanged;
        }
        public BaseDevicesItemViewModel Device
        {
            get { return devicesItem; }
        }

        public DeviceUpdateStatus UpdateStatus
        {
            get
            {
                return updateStatus;
            }

            set
            {
                Set(ref updateStatus, value);
            }
        }

        public int ProgressPercents
        {
            get
            {
                return progressPercents;
            }

            set
            {
                Set(ref progressPercents, value);
            }
        }

        /// <summary>
        /// Starts the update process.
        /// </summary>
        /// <param name="path">Path to the file with firmware of the device</param>
        public async void StartUpdate(string path)
        {
            await deviceUpdateStrategy.Update(path);
        }

        /// <summary>
        /// Skips update process and finalizes device. 
        /// </summary>
        public void Skip()
        {
            deviceUpdateStrategy.Skip();
        }

        /// <summary>
        /// Cancels the update process for device.
        /// </summary>
        public void Cancel()
        {
            deviceUpdateStrategy.Cancel();
        }

        private void DeviceUpdateStrategy_DeviceUpdateCompleted(DeviceViewModelBase device)
        {
            // The handler is moved from the old item to the new one, so the replaced item no
            // longer triggers notifications on this wrapper.
            devicesItem.PropertyChanged -= DevicesItem_PropertyChanged;
            devicesItem = new DeviceDevicesItemViewModel(device);
            devicesItem.PropertyChanged += DevicesItem_PropertyChanged;
            RaisePropertyChanged(() => Device);
        }

        private void DevicesItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a firmware version change is forwarded, and it is raised as a change of Device
            // as a whole, since this class has no separate version property.
            if (e.PropertyName == nameof(devicesItem.FirmwareVersion))
            {
                RaisePropertyChanged(() => Device);
            }
        }

        private void SetStatus(DeviceUpdateStatus status)
        {
            UpdateStatus = status;
        }
    }
}
