/*
 * Keeps the live list of device view models and adds or removes entries as service status messages
 * arrive. ProcessServiceData removes a device on a Dead status and creates one through the factory
 * when no existing entry matches. A ban list blocks banned devices from being created again. A
 * change in sharing settings removes the matching devices on the UI dispatcher, after first
 * leaving their page and closing their modal layouts. Each removal calls CleanUp on the removed
 * view model.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Subjects;
using System.Windows.Threading;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.Services;
using GalaSoft.MvvmLight;
using CyvaVan.Core.Utils;

namespace CyvaVan.Core.ViewModels
{
    public class DeviceViewModelsPool
    {
        #region Fields
        private readonly IAppCommonServices commonServices;
        private IViewModelFactory viewModelFactory;
        /// <summary>
        /// Backing store for Devices; removals go through its Data collection.
        /// </summary>
        private readonly CyvaVanDevicesCollection<DeviceViewModelBase> devicesCollections = new CyvaVanDevicesCollection<DeviceViewModelBase>();
        /// <summary>
        /// Holds banned view models; AddDevice asks each one whether new data belongs to it.
        /// </summary>
        private readonly System.Collections.Generic.List<DeviceViewModelBase> bannedDevicesCollections = new System.Collections.Generic.List<DeviceViewModelBase>(); 
        /// <summary>
        /// Emits each new view model after it has been added to Devices.
        /// </summary>
        private Subject<DeviceViewModelBase> onAdded = new Subject<DeviceViewModelBase>();
        #endregion

        #region Constructor

        public DeviceViewModelsPool(IViewModelFactory factory, IAppCommonServices commonServices)
        {
            viewModelFactory = factory;
            this.commonServices = commonServices;

            // Each new sharing-settings list passes the device id prefixes that must leave the
            // pool.
            commonServices.DataService.DeviceSharingSettingsChanged.Subscribe(HandleDevicesSharingSettingsChanged);
        }

        #endregion

        #region Events

        public IObservable<DeviceViewModelBase> OnAdded
        {
            get
            {
                return onAdded;
            }
        }

        #endregion Events


        #region Public

        public ObservableCollection<DeviceViewModelBase> Devices
        {
            get
            {
                return devicesCollections.Data;
            }
        }

        /// <summary>
        /// Removes the device from Devices and calls CleanUp, then records it so that AddDevice
        /// will not create it again. A null device does nothing.
        /// </summary>
        public void  BanDevice(DeviceViewModelBase device)
        {
            if (device != null)
            {
                RemoveDevice(device);

                this.bannedDevicesCollections.Add(device);
            }
        }

        /// <summary>
        /// Lifting a ban does not bring the device back; it returns only when the next service
        /// message for it reaches AddDevice.
        /// </summary>
        public void RemoveFromBanDevice(DeviceViewModelBase device)
        {
            this.bannedDevicesCollections.Remove(device);
        }

        public void ClearBanList()
        {
            this.bannedDevicesCollections.Clear();
        }

        public void ProcessServiceData(DeviceCommunicationData data)
        {
            // The path token carries the device's alive status.
            DeviceAliveStatus status = BaseDevicePathTokenParser.DevicesStatusParserInstance.GetEnumValue<DeviceAliveStatus>(data.DevicePathToken);
            if (status == DeviceAliveStatus.Dead)
            {
                RemoveDevice(data);
                return;
            }

            // A status other than Dead creates a view model only when no existing one claims this
            // data, so repeated status messages for a known device change nothing.
            if (DoFindDevice(data) == null)
            {
                AddDevice(data);
            }
        }

        #endregion Public

        #region Private

        private DeviceViewModelBase AddDevice(DeviceCommunicationData communicationData)
        {
            // The data is dropped when any banned view model claims it; the method then returns
            // null.
            if (bannedDevicesCollections.Any(d => d.IsThisDeviceData(communicationData)) == false)
            {
                // The factory may return null for data it cannot map, and then nothing is added or
                // emitted.
                DeviceViewModelBase deviceViewModel = viewModelFactory.Create(communicationData);
                if (deviceViewModel != null)
                {
                    // The creating message is processed before the model is added, so OnAdded
                    // subscribers see a model that already holds its first data.
                    deviceViewModel.ProcessData(communicationData);
                    this.devicesCollections.Add(deviceViewModel);
                    onAdded.OnNext(deviceViewModel);
                }

                return deviceViewModel;
            }

            return null;

        }

        private DeviceViewModelBase DoFindDevice(DeviceCommunicationData data)
        {
            // Returns the first device that claims the data, or null when none does.
            return Devices.Where((d) => d.IsThisDeviceData(data)).FirstOrDefault();
        }

        private void RemoveDevice(DeviceCommunicationData data)
        {
            DeviceViewModelBase device = DoFindDevice(data);
            if (device != null)
            {
                this.RemoveDevice(device);
            }
        }

        private void RemoveDevice (DeviceViewModelBase device)
        {
            Devices.Remove(device);
            device.CleanUp();
        }

        private void HandleDevicesSharingSettingsChanged(string[] devices)
        {
            // && binds tighter than ||, so a device is removed when its Pid is non-null and starts
            // with one of the entries, or when its Pid is exactly "cue-device" and its serial
            // number is not one of the entries.
            var obsoleteDevices = Devices.Where(d =>
                    d.InstanceKey.DeviceTypeInfo.Pid != null && this.Contains(devices, d.InstanceKey.DeviceTypeInfo.Pid)
                    || d.InstanceKey.DeviceTypeInfo.Pid ==
                    "cue-device" && !devices.Any((dev)=>d.InstanceKey.SerialNumber == dev)).ToList();
            if (obsoleteDevices.Count > 0)
            {
                // The pool can be called off the UI thread, but navigation, dialogs and the bound
                // Devices collection must be changed on the dispatcher.
                var dispatcher = System.Windows.Application.Current.Dispatcher;
                dispatcher.Invoke(() =>
                {
                    // The current page is checked only with the prefix rule; the serial-number
                    // rule for "cue-device" is not applied here.
                    ExpandableDeviceViewModelBase dvm = commonServices.Navigation.GetCurrentDeviceViewModel() as ExpandableDeviceViewModelBase;
                    if ( dvm != null)
                    {
                        if (this.Contains(devices, dvm.InstanceKey.DeviceTypeInfo.Pid))
                        {
                            // Leaves the page before its device is removed from the pool.
                            commonServices.Navigation.GoBack();
                        }

                    }

                    commonServices.DialogService.CloseModalLayout((di) => this.Contains(devices, di.DeviceTypeInfo.Pid));
                    
                    foreach (DeviceViewModelBase currentDevice in obsoleteDevices)
                    {
                        this.RemoveDevice(currentDevice);
                    }
                });
            }
        }

        /// <summary>
        /// Prefix match: entries {"abc"} and pid "abc12" give true. A null or empty pid gives
        /// false.
        /// </summary>
        private bool Contains(string[] devices, string pid)
        {
            if (string.IsNullOrEmpty(pid))
            {
                return false;
            }

            return devices.Any((dev) => pid.StartsWith(dev));
        }

        #endregion Private

    }

}
