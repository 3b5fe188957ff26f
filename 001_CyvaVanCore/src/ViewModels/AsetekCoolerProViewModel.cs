/*
 * Drives a cooler whose sensors live in a shared sorted collection. The constructor subscribes to
 * the data service and keeps only this device's messages, which ProcessData sorts by the token's
 * sensor type. Readings go to the collection, the firmware version goes to a property, the LED
 * color goes to the first LED sensor, and firmware progress or errors become events. The other
 * direction is control packets: profile changes, settings storage and firmware updates are sent
 * back through the same data service, built by AsetekProCommunicationDataHelper.
 */
using System.ComponentModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DataSerialization.AsetekCooler;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.Shared.DataSerialization.AsetekCooler;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.Services.Interfaces;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using CyvaVan.Core.ViewModels.Sensors.Fans;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace CyvaVan.Core.ViewModels
{
    /// <summary>
    /// Sensors are not held in fields here; they are found by type inside the "Main" view, so each
    /// profile change or LED update walks that view.
    /// </summary>
    public class AsetekCoolerProViewModel : DeviceWithCollectionViewModelBase, IReactProfileChanging, IFirmwareUpdateable, IContainsFirmwareVersion, IDeviceFirmwareStart, ICanStoreSettings
    {
        private string firmwareVersion = string.Empty;
        private string firmwareVersionAvailable = string.Empty;

        private readonly IDisposable subscription;
        private readonly IAppCommonServices services;

        public AsetekCoolerProViewModel(DeviceInstance instance, IAppCommonServices appCommonServices, SensorViewModelFactory factory) : 
            base(instance, appCommonServices, factory)
        {
            services = appCommonServices;
            // DeviceName was already filled by the base constructor from the device registry, so
            // sensors are prefixed with the registry name.
            DeviceNameForSensorPrefix = DeviceName;

            // Messages from other devices are dropped by IsThisDeviceData, and the overridden
            // ProcessData below handles the rest.
            subscription = services.DataService.Data
                .Where(IsThisDeviceData)
                .Subscribe(ProcessData);
            // Registers a view under MainKey that accepts every ISensorViewModel. The Sensors
            // property reads this view, so it must exist before Sensors is used.
            SensorsCollection.AddView(MainKey, o => o is ISensorViewModel);
        }

        private Subject<string> onSetVersion = new Subject<string>();

        public const string MainKey = "Main";

        public string FirmwareVersion
        {
            get { return firmwareVersion; }
            set
            {
                // OnNext runs after Set even when the value did not change, so OnSetVersion fires
                // on every assignment. It carries an empty string, not the version.
                this.Set(ref firmwareVersion, value);
                onSetVersion.OnNext(string.Empty);
            }
        }

        public IObservable<string> OnSetVersion
        {
            get
            {
                return onSetVersion;
            }
        }

        public string FirmwareVersionAvailable
        {
            get { return firmwareVersionAvailable; }
            // Raising "Self" makes bindings on the Self property, which returns this view model,
            // re-evaluate whenever the available version is set.
            set { this.Set(ref firmwareVersionAvailable, value); RaisePropertyChanged("Self");  }
        }

        public ICollectionView Sensors
        {
            get
            {
                return SensorsCollection.GetView(MainKey);
            }
        }

        public void StoreSettings()
        {
            var storeSettingsData = AsetekProCommunicationDataHelper.CreateStoreSettingsData(this.InstanceKey);
            this.services.DataService.SendControlData(storeSettingsData);
        }

        /// <summary>
        /// Resends the current settings of every fan, pump and LED sensor in the view, one control
        /// message per fan or pump. Other sensor types, such as temperature, are skipped.
        /// </summary>
        public void OnProfileChange(string s)
        {
            foreach (var sensor in Sensors)
            {

                if (sensor is AsetekProFanSensorViewModel)
                {
                    UpdateFanState(sensor as AsetekProFanSensorViewModel);
                }
                else 
                    if (sensor is AsetekProPumpSensorViewModel)
                {
                    UpdatePumpState(sensor as AsetekProPumpSensorViewModel);
                }
                else 
                    if (sensor is AsetekProLedColorSensorViewModel)
                {
                    UpdateLedState(sensor as AsetekProLedColorSensorViewModel);
                }
            }
        }

        public void UpdateLedState(AsetekProLedColorSensorViewModel led)
        {
            // The helper may return several packets for one LED setting, and they are sent in the
            // order returned.
            var ledDataCollection = AsetekProCommunicationDataHelper.CreateLedCommunicationDataFromSettings(led.CurrentLedSettings);

            foreach (var ledData in ledDataCollection)
            {
                this.services.DataService.SendControlData(ledData);
            }

            // Toggled, not set, so each call gives a new value and anything watching it sees a
            // change.
            led.DialogUpdateTrigger = !led.DialogUpdateTrigger;
        }

        public void UpdatePumpState(AsetekProPumpSensorViewModel pump)
        {
            var pumpData = AsetekProCommunicationDataHelper.CreatePumpCommunicationDataFromSettings(pump.CurrentFanSettings);

            this.services.DataService.SendControlData(pumpData);
        }

        public void UpdateFanState(AsetekProFanSensorViewModel fan)
        {
            // The fan's SensorId.Index goes into the packet to pick which fan it controls. The
            // pump packet carries no index.
            DeviceCommunicationData fanData = AsetekProCommunicationDataHelper.CreateFanCommunicationDataFromSettings(fan.CurrentFanSettings, fan.SensorId.Index);
            this.services.DataService.SendControlData(fanData);
        }

        public event EventHandler FirmwareUpdateError;
        public event EventHandler FirmwareLoaded;
        public event EventHandler<int> FirmwareProcess;
        /// <summary>
        /// Only the request is sent here. Progress, completion and failure arrive later as
        /// FirmwarePercentage and FirmwareError messages handled in ProcessData.
        /// </summary>
        public void StartFirmwareUpdate(string path)
        {
            this.services.DataService
                .SendControlData(AsetekProCommunicationDataHelper.CreateFirmwareUpdateCommunicationData(InstanceKey, path));
        }

        /// <summary>
        /// Overrides the collection base without calling it, so only the temperature and rpm cases
        /// reach SensorsCollection. Every other message is handled here.
        /// </summary>
        public override void ProcessData(DeviceCommunicationData data)
        {
            AsetekCoolerProSensorType type = AsetekCoolerProPathTokenParser.Instance.GetEnumValue<AsetekCoolerProSensorType>(data.DevicePathToken);
            switch (type)
            {
                case AsetekCoolerProSensorType.DeviceName:
                    break;

                case AsetekCoolerProSensorType.FirmwareVersion:
                    // The version bytes are joined as decimal numbers: data {2, 1, 5} gives
                    // "2.1.5".
                    FirmwareVersion = string.Join(".", data.Data);
                    break;
                    
                case AsetekCoolerProSensorType.Temperature:
                case AsetekCoolerProSensorType.PumpRpm:
                case AsetekCoolerProSensorType.FanRpm:
                    SensorsCollection.ProcessData(data);
                    break;
                    
                case AsetekCoolerProSensorType.Led:
                    UpdateLedColor(data);
                    break;
                // A finished update comes as FirmwarePercentage 100 (below); this token is a failed one.
                case AsetekCoolerProSensorType.FirmwareError:
                    if (FirmwareUpdateError != null) FirmwareUpdateError(this, null);
                    break;
                case AsetekCoolerProSensorType.FirmwarePercentage:
                    { 
                        // Only the first byte is read. A value of 100 raises FirmwareLoaded
                        // instead of FirmwareProcess, so progress handlers see 0 to 99 and never
                        // 100.
                        var result = data.Data[0];
                        if (result == 100)
                        {
                            if (FirmwareLoaded != null) FirmwareLoaded(this, null);
                        }
                        else
                        {
                            if (FirmwareProcess != null) FirmwareProcess(this, result);
                        }

                        break;
                    }
                default:
                    // Any token type not listed, including one the parser does not know, throws
                    // from inside the data subscription.
                    throw new InvalidOperationException();
            }
        }

        private void UpdateLedColor(DeviceCommunicationData data)
        {
            // If the view has no LED sensor, the incoming color is ignored.
            var led = Sensors.OfType<AsetekProLedColorSensorViewModel>().FirstOrDefault();
            if (led != null)
            {
                led.Value = new RgbColor(data.Data);
            }
        }
    }
}
