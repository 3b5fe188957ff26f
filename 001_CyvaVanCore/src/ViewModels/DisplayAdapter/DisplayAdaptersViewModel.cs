/*
 * Collects every display adapter into one list. It accepts each message whose device PID is
 * "display" and groups messages by the device serial number. The first message with a new serial
 * creates a DisplayAdapterViewModel, which processes that message before it is cached and added to
 * Devices. Later messages with the same serial go to the cached instance.
 */
using System.Collections.ObjectModel;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DevicesData;
using System.Collections.Generic;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using System.Reactive.Linq;
using System;
using CyvaVan.Core.Utils;

namespace CyvaVan.Core.ViewModels.DisplayAdapter
{
    public class DisplayAdaptersViewModel : DeviceViewModelBase
    {
        /// <summary>
        /// No single device backs this model, so the base gets default(DeviceInstance);
        /// IsThisDeviceData is overridden to match by PID instead.
        /// </summary>
        public DisplayAdaptersViewModel(IAppCommonServices appCommonServices, SensorViewModelFactory sensorFactory) :base(default(DeviceInstance), appCommonServices)
        {
            commonServices = appCommonServices;
            subscription = commonServices.DataService.Data.Where(IsThisDeviceData).Subscribe(ProcessData);
            factory = sensorFactory;
            Title = "DisplayAdapterView.Title";
        }

        public ObservableCollection<DisplayAdapterViewModel> Devices
        {
            get { return devicesCollections.Data; }
        }

        public override bool IsThisDeviceData(DeviceCommunicationData data)
        {
            return data.DeviceInfo.DeviceTypeInfo.Pid == "display";
        }

        public override void ProcessData(DeviceCommunicationData data)
        {
            // The serial number is the key for both the dictionary lookup and adapter creation, so
            // messages that share a serial go to one adapter.
            var key = data.DeviceInfo.SerialNumber;

            if (!devicesCache.ContainsKey(key))
            {
                var displayAdapter = new DisplayAdapterViewModel(key, commonServices, factory);
                if (displayAdapter != null)
                {
                    displayAdapter.ProcessData(data);
                    // The dictionary serves lookups by serial and the collection serves binding;
                    // both receive each new adapter.
                    devicesCache[key] = displayAdapter;
                    devicesCollections.Add(displayAdapter);
                }
            }
            else
            {
                devicesCache[key].ProcessData(data);
                // Devices is raised again only after an existing adapter is updated; the add path
                // raises nothing here.
                RaisePropertyChanged(() => Devices);
            }
        }

        #region Data members

        private readonly IAppCommonServices commonServices;
        private readonly SensorViewModelFactory factory;
        private IDisposable subscription;
        private readonly Dictionary<string, DisplayAdapterViewModel> devicesCache = new Dictionary<string, DisplayAdapterViewModel>();
        private readonly CyvaVanDevicesCollection<DisplayAdapterViewModel> devicesCollections = new CyvaVanDevicesCollection<DisplayAdapterViewModel>();

        #endregion
    }
}
