/*
 * Gathers all DRAM modules together with the shared memory-timing readings. It subscribes to the
 * shared data stream for packets whose pid is "dram" or "dramtimings". Timing packets all go to
 * the one DramTimingsViewModel created in the constructor, whatever their serial. Module packets
 * go to a DramViewModel looked up by serial; it is created on first sight and added to Devices
 * after it has applied that first packet.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Reactive.Linq;
using CyvaVan.Common.DevicesDefinitions.Dram;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Dram;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Core.Services;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using GalaSoft.MvvmLight.CommandWpf;
using Newtonsoft.Json.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Core.ViewModels.Dram
{
    /// <summary>
    /// This viewModel handles both # of devices present and changes to the # of Devices found.
    /// </summary>
    public class DramsViewModel : DeviceViewModelBase
    {
        private readonly IAppCommonServices commonServices;
        private readonly SensorViewModelFactory factory;
        private readonly DramTimingsViewModel dramTimingsViewModel;
        private IDisposable subscription;
        /// <summary>
        /// Maps each serial to its module view model. It holds the same instances as
        /// devicesCollections, which backs Devices.
        /// </summary>
        private readonly Dictionary<string, DramViewModel> devicesCache = new Dictionary<string, DramViewModel>();
        private readonly CyvaVanDevicesCollection<DramViewModel> devicesCollections = new CyvaVanDevicesCollection<DramViewModel>();

        public DramsViewModel(IAppCommonServices appCommonServices, SensorViewModelFactory sensorFactory) : base(new DeviceInstance(), appCommonServices)
        {
            commonServices = appCommonServices;
            subscription = commonServices.DataService.Data.Where(IsThisDeviceData).Subscribe(ProcessData);
            factory = sensorFactory;
            Title = "Dram.Title";

            // Created once here, so timing data has a target even before any module packet
            // arrives.
            dramTimingsViewModel = new DramTimingsViewModel(commonServices, factory);
        }

        public ObservableCollection<DramViewModel> Devices
        {
            get
            {
                return devicesCollections.Data;
            }
        }

        public DramTimingsViewModel DramTimingsViewModel
        {
            get { return dramTimingsViewModel; }
        }

        /// <summary>
        /// Both pids are accepted so that the single subscription feeds both the modules and the
        /// timings view model.
        /// </summary>
        public override bool IsThisDeviceData(DeviceCommunicationData data)
        {
            return data.DeviceInfo.DeviceTypeInfo.Pid == "dram" || data.DeviceInfo.DeviceTypeInfo.Pid == "dramtimings";
        }

        public override void ProcessData(DeviceCommunicationData data)
        {
            var serial = data.DeviceInfo.SerialNumber;
            // Checked before the serial lookup, so timing packets never create or reach a
            // per-serial module entry.
            if (data.DeviceInfo.DeviceTypeInfo.Pid == "dramtimings")
            {
                DramTimingsViewModel.ProcessData(data);
                return;
            }

            if (!devicesCache.ContainsKey(serial))
            {
                // First packet for this serial: the new module applies it before it is cached and
                // listed.
                var device = new DramViewModel(serial, commonServices, factory);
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
                RaisePropertyChanged(() => Devices);//Need this to reraise the count.
            }
        }
    }
}
