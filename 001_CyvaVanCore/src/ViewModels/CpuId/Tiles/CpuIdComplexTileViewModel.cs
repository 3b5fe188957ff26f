/*
 * Serves as the base for CPU-ID tiles that gather hardware units into one observable list. It
 * subscribes to the shared data stream through IsThisDeviceData, which subclasses override using
 * CheckThisDeviceinfo to pick their unit types. ProcessData builds one unit view model per serial
 * number through DoCreateDevice. It feeds that unit its first message, caches it and adds it to
 * Components. The tile is created with a default device instance and has no device of its own.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using CyvaVan.Common.DevicesDefinitions.CpuId;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DataSerialization.CpuId;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Core.Services;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.CpuId.Tiles
{
    public abstract class CpuIdComplexTileViewModel : DeviceViewModelBase, ICpuIdTileViewModel
    {
        private readonly IAppCommonServices commonServices;
        private readonly SensorViewModelFactory factory;
        private readonly DeviceDistinguishInfo cpuIdInfo = new DeviceDistinguishInfo("cpuid", "1b1c");
        /// <summary>
        /// The cache is keyed by serial number and holds entries only for units that DoCreateDevice
        /// succeeded in building.
        /// </summary>
        private readonly Dictionary<string, CpuIdUnitViewModel> deviceCache = new Dictionary<string, CpuIdUnitViewModel>();
        private readonly CyvaVanDevicesCollection<CpuIdUnitViewModel> componentsCollections = new CyvaVanDevicesCollection<CpuIdUnitViewModel>();

        public CpuIdComplexTileViewModel(IAppCommonServices appCommonServices, SensorViewModelFactory sensorFactory)
            : base(default(DeviceInstance), appCommonServices)
        {
            this.commonServices = appCommonServices;
            this.commonServices.DataService.Data
                .Where(this.IsThisDeviceData)
                .Subscribe(this.ProcessData);
            this.factory = sensorFactory;
        }

        public ObservableCollection<CpuIdUnitViewModel> Components
        {
            get { return this.componentsCollections.Data; }
        }

        /// <summary>
        /// Only the first message for a serial number is passed to a unit from here; later messages
        /// for a cached key have no effect in this method. When DoCreateDevice returns null nothing
        /// is cached, so the next message with that serial number tries creation again.
        /// </summary>
        public override void ProcessData(DeviceCommunicationData data)
        {
            string key = data.DeviceInfo.SerialNumber;
            CpuIdUnitViewModel deviceViewModel;
            if (!this.deviceCache.ContainsKey(key))
            {
                deviceViewModel = this.DoCreateDevice(data);
                if (deviceViewModel != null)
                {
                    deviceViewModel.ProcessData(data);
                    this.deviceCache[key] = deviceViewModel;
                    this.componentsCollections.Add(deviceViewModel);
                }
            }
        }

        protected CpuIdDeviceType GetDeviceType(DeviceCommunicationData data)
        {
            return CpuIdDevicePathTokenParser.Instance.GetEnumValue<CpuIdDeviceType>(data.DevicePathToken);
        }

        /// <summary>
        /// Both conditions must hold: the device type info equals cpuIdInfo, and the unit type
        /// decoded from the token is one of supportedTypes. Called with no types, it rejects every
        /// message.
        /// </summary>
        protected bool CheckThisDeviceinfo(DeviceCommunicationData data, params CpuIdDeviceType[] supportedTypes)
        {
            var type = this.GetDeviceType(data);
            return data.DeviceInfo.DeviceTypeInfo.Equals(this.cpuIdInfo) && supportedTypes.Contains(type);
        }

        /// <summary>
        /// Unit types without a case return null, which ProcessData treats as a signal to skip the
        /// message. Subclasses may override this to build other unit kinds.
        /// </summary>
        protected virtual CpuIdUnitViewModel DoCreateDevice(DeviceCommunicationData data)
        {
            string sn = data.DeviceInfo.SerialNumber;
            var type = this.GetDeviceType(data);

            switch (type)
            {
                case CpuIdDeviceType.Processor:
                    return new ProcessorViewModel(sn, this.commonServices, this.factory);
                case CpuIdDeviceType.Drive:
                    return new DriveViewModel(sn, this.commonServices, this.factory);
                case CpuIdDeviceType.MainBoard:
                    return new MainBoardViewModel(sn, this.commonServices, this.factory);
                case CpuIdDeviceType.MemoryModule:
                    return new MemoryModuleViewModel(sn, this.commonServices, this.factory);
                default:
                    return null;
            }
        }
    }
}
