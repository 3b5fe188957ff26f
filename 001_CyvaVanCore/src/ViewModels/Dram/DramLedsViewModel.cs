/*
 * Collects every DRAM LED module into one bound list, keyed by serial number. The constructor
 * subscribes to the shared data stream and keeps only packets whose device type pid is "dramled".
 * Each packet is routed to the DramLedViewModel for its serial, and that view model is created on
 * the first packet from a new serial. Profile changes and cleanup are passed on to every module in
 * Devices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Reactive.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Core.Services;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using GalaSoft.MvvmLight.CommandWpf;
using Newtonsoft.Json.Linq;

namespace CyvaVan.Core.ViewModels.Dram
{
    /// <summary>
    /// This viewModel handles both # of ledViewModels present and changes to the # of Leds found.
    /// </summary>
    public class DramLedsViewModel : DeviceViewModelBase, IReactProfileChanging
    {
        private readonly IAppCommonServices commonServices;
        private readonly SensorViewModelFactory factory;
        private IDisposable subscription;
        /// <summary>
        /// Lookup from serial number to module view model. It holds the same instances as
        /// devicesCollections, which backs the bound Devices list.
        /// </summary>
        private readonly Dictionary<string, DramLedViewModel> devicesCache = new Dictionary<string, DramLedViewModel>();
        private readonly CyvaVanDevicesCollection<DramLedViewModel> devicesCollections = new CyvaVanDevicesCollection<DramLedViewModel>();

        public DramLedsViewModel(IAppCommonServices appCommonServices, SensorViewModelFactory sensorFactory) : base(new DeviceInstance(new DeviceDistinguishInfo("dramled", "1b1c"), string.Empty), appCommonServices)
        {
            commonServices = appCommonServices;
            // Filtering with IsThisDeviceData keeps packets of other device types out of
            // ProcessData.
            subscription = commonServices.DataService.Data.Where(IsThisDeviceData).Subscribe(ProcessData);
            factory = sensorFactory;
            Title = "Dram.Title";
        }

        public ObservableCollection<DramLedViewModel> Devices
        {
            get
            {
                return devicesCollections.Data;
            }
        }

        public override bool IsThisDeviceData(DeviceCommunicationData data)
        {
            return data.DeviceInfo.DeviceTypeInfo.Pid == "dramled";
        }

        public override void ProcessData(DeviceCommunicationData data)
        {
            var serial = data.DeviceInfo.SerialNumber;
            if(!devicesCache.ContainsKey(serial))
            {
                // A new serial gets its view model, which applies this first packet before it is
                // cached and added to Devices. So the list never shows a module that has not yet
                // received data.
                var device = CreateLedViewModel(data);
                if(device != null)
                {
                    device.ProcessData(data);
                    devicesCache[serial] = device;
                    devicesCollections.Add(device);
                }
            }
            else
            {
                var device = devicesCache[serial];
                device.ProcessData(data);
                
            }
        }

        /// <summary>
        /// Looks the # of current detected leds and reacts to each, going in to profile mode(s)
        /// </summary>
        public void OnProfileChange(string s)
        {
            // The profile name passed in is not used; each module works out its own reaction in
            // OnProfile.
            foreach (var led in Devices)
            {
                led.OnProfile();
            }
        }

        public override void CleanUp()
        {
            base.CleanUp();
            foreach (var led in Devices)
            {
                led.CleanUp();
            }
        }

        internal DramLedViewModel CreateLedViewModel(DeviceCommunicationData data)
        {
            return new DramLedViewModel(data.DeviceInfo.SerialNumber, commonServices, factory);
        }
    }
}
