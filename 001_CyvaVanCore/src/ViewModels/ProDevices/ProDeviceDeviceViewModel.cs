/*
 * Represents a device that reports fan speeds, temperatures, voltages, fan states, versions and a
 * protocol level over the shared DataService stream. ProcessData sorts each message by the sensor
 * type in its path token. Readings go to SensorsCollection, which feeds the filtered Temps,
 * Voltage, FansNative and Fans views built in the constructor. The protocol level, set once,
 * decides whether Fans hides unavailable or disconnected fans and whether saved fan detection
 * types are pushed to the device. Fan settings and detection types go back out through
 * SendControlData.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;

using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.Services;
using CyvaVan.Core.Services.Interfaces;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.ModalDialog;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using CyvaVan.Core.ViewModels.Sensors.Fans;
using CyvaVan.Module.ProDevices;
using CyvaVan.Module.ProDevices.Common.FanDevice;
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;
using System.Windows.Input;

namespace CyvaVan.Core.ViewModels.ProDevices
{
    public abstract class ProDeviceDeviceViewModel
        : DeviceWithCollectionViewModelBase, IReactProfileChanging, IFirmwareUpdateable, IContainsFirmwareVersion, IContainsBootloaderVersion, IDeviceFirmwareStart
    {
        private const string TempsKey = "Temps";

        private const string VoltageKey = "Voltage";

        private const string FansKey = "Fans";
        
        private const string FansNativeKey = "FansNative";

        private readonly ICommand configureFans;

        /// <summary>
        /// Holds the subscription that routes messages accepted by IsThisDeviceData into
        /// ProcessData.
        /// </summary>
        private readonly IDisposable subscription;

        private readonly IAppCommonServices services;

        /// <summary>
        /// ProcessData assigns this from the first Protocol message seen while it equals Unknown.
        /// It gates both fan filtering and the pushing of detection types.
        /// </summary>
        private ProDeviceProtocol protocol;

        private string firmwareVersion = String.Empty;

        private string bootloaderVersion = String.Empty;

        private string firmwareVersionAvailable = String.Empty;

        private Subject<string> onSetVersion = new Subject<string>();

        protected ProDeviceDeviceViewModel(
            DeviceInstance instance,
            IAppCommonServices appCommonServices,
            SensorViewModelFactory factory)
            : base(instance, appCommonServices, factory)
        {
            this.services = appCommonServices;

            this.subscription = this.services.DataService.Data
                .Where(this.IsThisDeviceData)
                .Subscribe(this.ProcessData);

            // Each view is a filter over the same sensor collection, keyed by a constant.
            // FansNative holds every fan, and Fans holds only the fans that
            // VisibleFanFilterPredicate accepts.
            this.SensorsCollection.AddView(TempsKey, o => o is ProDeviceTempSensorViewModel);
            this.SensorsCollection.AddView(VoltageKey, o => o is ProDeviceVoltageSensorViewModel);
            this.SensorsCollection.AddView(FansNativeKey, o => o is ProDeviceFanSensorViewModel);
            this.SensorsCollection.AddView(FansKey, o => VisibleFanFilterPredicate(o));

            this.configureFans = new RelayCommand(this.DoConfigureFans);
        }

        public ICommand ConfigureFans
        {
            get { return this.configureFans; }
        }
        
        public string FirmwareVersion
        {
            get
            {
                return this.firmwareVersion;
            }
            set
            {
                Set(ref firmwareVersion, value);
                // Subscribers are signalled on every assignment, whether or not Set changed the
                // stored value.
                onSetVersion.OnNext(String.Empty);
            }
        }

        public string BootloaderVersion
        {
            get
            {
                return this.bootloaderVersion;
            }
            set
            {
                Set(ref bootloaderVersion, value);
            }
        }


        public IObservable<string> OnSetVersion
        {
            get
            {
                return this.onSetVersion;
            }
        }

        public string FirmwareVersionAvailable
        {
            get
            {
                return this.firmwareVersionAvailable;
            }
            set
            {
                Set(ref firmwareVersionAvailable, value);
                // A change under the name "Self" is raised as well, so bindings to that name
                // re-evaluate.
                this.RaisePropertyChanged("Self");
            }
        }

        public ProDeviceProtocol Protocol
        {
            get
            {
                return protocol;
            }
            set
            {
                Set(ref protocol, value);
            }
        }

        public ICollectionView Fans
        {
            get
            {
                return this.SensorsCollection.GetView(FansKey);
            }
        }
        
        public ICollectionView FansNative
        {
            get
            {
                return this.SensorsCollection.GetView(FansNativeKey);
            }
        }

        /// <summary>
        /// Non-fan items are rejected. Below FanDetectionProtocolLevel every fan is shown; from
        /// that level on, only fans that are neither unavailable nor disconnected are shown. The
        /// result depends on Protocol and on fan state, so the Fans view has to be refreshed after
        /// either changes.
        /// </summary>
        private bool VisibleFanFilterPredicate(object sensor)
        {
            var fan = sensor as ProDeviceFanSensorViewModel;
            if (fan == null)
            {
                return false;
            }

            if (this.Protocol < ProDeviceProtocolHelper.FanDetectionProtocolLevel)
            {
                return true;
            }

            return !fan.IsUnavailable && !fan.IsDisconnected;
        }

        public ICollectionView Temps
        {
            get
            {
                return this.SensorsCollection.GetView(TempsKey);
            }
        }

        public ICollectionView Voltage
        {
            get
            {
                return this.SensorsCollection.GetView(VoltageKey);
            }
        }

        protected override bool UseNumberInTitle
        {
            get
            {
                return true;
            }
        }

        public override void ProcessData(DeviceCommunicationData data)
        {
            ProDeviceSensorType type = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceSensorType>(data.DevicePathToken);
            switch (type)
            {
                case ProDeviceSensorType.FanSpeed:
                case ProDeviceSensorType.Temperature:
                case ProDeviceSensorType.Voltage:
                    // These readings are not parsed here; SensorsCollection handles them.
                    this.SensorsCollection.ProcessData(data);
                    break;
                case ProDeviceSensorType.FirmwareVersion:
                    FirmwareVersion = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
                    break;
                case ProDeviceSensorType.BootloaderVersion:
                    BootloaderVersion = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
                    break;
                case ProDeviceSensorType.Protocol:
                    // Only the first report counts. If that report reaches
                    // FanDetectionProtocolLevel, the saved detection type of each of the first six
                    // fans is pushed at once. The comparison uses the enum's numeric values.
                    if (Protocol == ProDeviceProtocol.Unknown)
                    {
                        Protocol = (ProDeviceProtocol)data.Data[0];
                        if (Protocol >= ProDeviceProtocolHelper.FanDetectionProtocolLevel)
                        {
                            this.UpdateAllFansDetectionTypes();
                        }
                    }
                    break;
                case ProDeviceSensorType.FansState:
                    // Each payload byte becomes one fan state code: byte 0 belongs to fan 1, byte
                    // 1 to fan 2, and so on.
                    this.UpdateFansState(Array.ConvertAll(data.Data, (value) => (ProDeviceFanStateCode)value));
                    break;
                default:
                    break;
            }
        }

        private void UpdateFansState(ProDeviceFanStateCode[] states)
        {
            bool hasUpdate = false;
            // Walks every fan, including fans hidden from Fans, and matches each one to its state
            // by the number after the first '#' in its original name.
            foreach (ProDeviceFanSensorViewModel fan in this.FansNative)
            {
                int index;
                // For a name such as "Fan #3", the part after '#' is "3", so the fan reads
                // states[2]. Names whose part does not parse as an integer are skipped.
                var t = fan.InstanceKey.OriginalName.Split('#')[1];
                if (Int32.TryParse(t, out index))
                {
                    if (fan.SensorState != states[index - 1])
                    {
                        fan.SensorState = states[index - 1];
                        hasUpdate = true;
                    }
                }
            }

            // The refresh and the helper update run once per message, and only when some fan's
            // state changed, because visibility in Fans depends on that state.
            if (hasUpdate)
            {
                this.Fans.Refresh();
                ConfigureFansHelper.Update();
            }
        }

        public void OnProfileChange(string s)
        {
            // Resends the current settings of each fan in the Fans view, so fans hidden by the
            // filter get nothing.
            foreach (ProDeviceFanSensorViewModel fan in this.Fans)
            {
                this.UpdateFanState(fan);
            }
        }

        public void StartFirmwareUpdate(string path = null)
        {
            this.services.DataService.SendControlData(new DeviceCommunicationData(
                this.InstanceKey,
                ProDevicePathTokenParser.Instance.CreateToken(
                    ProDeviceControllerType.StartFirmwareUpdate),
                new byte[0]
                ));
        }

        internal void UpdateFanState(ProDeviceFanSensorViewModel fan)
        {
            // The settings are paired with the fan's temperature group index from GetGroupIndex.
            DeviceCommunicationData data = ProDeviceCommunicationDataHelper.CreateFanCommunicationDataFromSettings(
                fan.CurrentFanSettings,
                this.GetGroupIndex(fan));
           
            this.services.DataService.SendControlData(data);
        }

        internal void UpdateAllFansDetectionTypes()
        {
            // Covers the first six ProDeviceFanIndexType values in the order GetAllValuesEnum
            // yields them. The sensor name is built from the value plus one, so value 0 gives the
            // name for fan 1.
            foreach (var fanIndex in EnumsUtil.GetAllValuesEnum<ProDeviceFanIndexType>().Take(6))
            {
                var sensor = new SensorInstance(this.InstanceKey, ConfigureFansHelper.GetFanSensorName((int)fanIndex + 1));
                // The detection type pushed is the stored setting from AppSettings, not the state
                // of any fan view model.
                var settings = this.services.AppSettings.GetProDeviceFanDetectionTypeSettings(sensor);
                this.UpdateFanDetectionType(settings);
            }
        }

        internal void UpdateFanDetectionType(ProDeviceFanSensorViewModel fan)
        {
            // Wraps the fan's current DetectionType in settings keyed by its InstanceKey and sends
            // them through the settings overload.
            this.UpdateFanDetectionType(new ProDeviceFanDetectionTypeSettings(fan.InstanceKey, fan.DetectionType));
        }

        internal void UpdateFanDetectionType(ProDeviceFanDetectionTypeSettings settings)
        {
            this.services.DataService.SendControlData(
                ProDeviceCommunicationDataHelper.CreateFanDetectionTypeCommunicationData(settings)
                );
        }

        private ProDeviceTempIndexType GetGroupIndex(ProDeviceFanSensorViewModel fan)
        {
            var group = fan.Group;

            // Returns External when the fan has no group, or when its settings name a sensor on a
            // different parent device than the group. Otherwise the index parsed from the group's
            // original name is cast to ProDeviceTempIndexType.
            if (group == null
                || fan.CurrentFanSettings.Sensor.ParentDevice != group.InstanceKey.ParentDevice)
            {
                return ProDeviceTempIndexType.External;
            }

            return (ProDeviceTempIndexType)ProDeviceCommunicationDataHelper.GetIndexFromName(group.InstanceKey.OriginalName);
        }

        private void DoConfigureFans()
        {
            // Opens the ConfigureFanTypes dialog with a view model built from the services and
            // this device.
            this.services.DialogService.ShowDialog("ConfigureFanTypes", new ConfigureFanTypesViewModel(this.services, this));
        }
   }
}
