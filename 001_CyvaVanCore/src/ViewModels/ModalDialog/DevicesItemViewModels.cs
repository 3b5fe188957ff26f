/*
 * Wraps devices as rows for a devices and firmware dialog. The abstract base builds a display name
 * from the manufacturer, device name and title. It exposes commands to start a firmware update,
 * open the force-update dialog and store settings, and orders rows by comparing the underlying
 * devices. DeviceDevicesItemViewModel reads version and update data through whichever version or
 * update interfaces the device implements, while DramLedSensorDevicesItemViewModel reads them from
 * a DRAM LED sensor. Both forward their source's property-change stream to OnPropertyChanged, and
 * Dispose ends that subscription.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Core.Services.Update.Devices;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.Interfaces;
using CyvaVan.Core.ViewModels.ProDevices;
using CyvaVan.Core.ViewModels.Sensors;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Ninject;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace CyvaVan.Core.ViewModels.ModalDialog
{
    public abstract class BaseDevicesItemViewModel : ViewModelBase, IComparable<BaseDevicesItemViewModel>, IDisposable
    {
        #region Private

        private DeviceViewModelBase device;

        #endregion

        public abstract bool HasFirmwareVersion { get; }
        public abstract string FirmwareVersion { get; }
        public abstract bool HasBootloaderVersion { get; }
        public abstract string BootloaderVersion { get; }
        public abstract bool IsFirmwareUpdateable { get; }
        public abstract string FirmwareVersionAvailable { get; set; }

        public abstract void Dispose();

        protected BaseDevicesItemViewModel(DeviceViewModelBase device)
        {
            // The device must be stored before GetDeviceName runs, because the name is read
            // through the Device property.
            this.device = device;
            InstanceKey = device.InstanceKey;
            Name = GetDeviceName();

            FirmwareUpdate = new RelayCommand<string>(DoFirmwareUpdate);
            ForceFirmwareUpdate = new RelayCommand(DoForceFirmwareUpdate);
            SaveSettings = new RelayCommand(StoreSettings);
        }

        public DeviceViewModelBase Device => device;

        public ICommand FirmwareUpdate { get; private set; }
        public ICommand ForceFirmwareUpdate { get; private set; }
        public ICommand SaveSettings { get; private set; }

        public object Self => this;
        public DeviceInstance InstanceKey { get; private set; }

        public string Name { get; protected set; }

        /// <summary>
        /// True only when an available version is non-blank and differs from the current one as a
        /// plain string. For example, 1.2.0 against 1.1.0 is true, an empty available value is
        /// false, and 1.2 against 1.2.0 is true.
        /// </summary>
        public bool HasFirmwareUpdate => !String.IsNullOrWhiteSpace(FirmwareVersionAvailable) && FirmwareVersion != FirmwareVersionAvailable;
        /// <summary>
        /// Tells the view whether the device implements ICanStoreSettings, the interface
        /// StoreSettings casts to.
        /// </summary>
        public bool CanStoreSettings => Device is ICanStoreSettings;

        public int CompareTo(BaseDevicesItemViewModel other)
        {
            // Ordering is delegated entirely to the wrapped devices' own comparison.
            return Device.CompareTo(other.Device);
        }

        public string GetFilter()
        {
            return FirmwareFilter.GetFilter(Device);
        }

        #region [Private methods]

        /// <summary>
        /// The property name is ignored. Any change notification from the source re-raises all five
        /// dependent properties.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(() => HasFirmwareUpdate);
            RaisePropertyChanged(() => FirmwareVersionAvailable);
            RaisePropertyChanged(() => FirmwareVersion);
            RaisePropertyChanged(() => BootloaderVersion);
            RaisePropertyChanged(() => Self);
        }


        /// <summary>
        /// Picks whichever of DeviceName and Title already contains the other as a prefix,
        /// otherwise joins them with a space. For example, Alpha with Alpha Mini gives Alpha Mini,
        /// and Alpha with Beta gives Alpha Beta. If either is null, the other is used.
        /// </summary>
        private string GetDeviceName()
        {
            string deviceName = String.Empty;

            if (Device.DeviceName == null)
            {
                deviceName = Device.Title;
            }
            else if (Device.Title == null)
            {
                deviceName = Device.DeviceName;
            }
            else if (Device.Title.StartsWith(Device.DeviceName))
            {
                deviceName = Device.Title;
            }
            else if (Device.DeviceName.StartsWith(Device.Title))
            {
                deviceName = Device.DeviceName;
            }
            else
            {
                deviceName = $"{Device.DeviceName} {Device.Title}";
            }

            // The manufacturer name from DeviceNameExtractor is prepended, separated by a space.
            return string.Join(" ", DeviceNameExtractor.GetManufacturerName(Device.InstanceKey), deviceName);
        }

        void DoFirmwareUpdate(string path)
        {
            // The update dialog receives a one-item list holding this row and the path unchanged.
            // ForceFirmwareUpdateViewModel passes null for the server option, otherwise a local
            // file path.
            DevicesUpdateProcessViewModel viewModel = new DevicesUpdateProcessViewModel(
                ViewModelLocator.CommonServices,
                ViewModelLocator.Container.Get<DeviceViewModelsPool>(),
                new List<BaseDevicesItemViewModel>() { this },
                path
                );

            ViewModelLocator.CommonServices.DialogService.ShowDialog("DevicesUpdateProcess", viewModel);

        }

        private void DoForceFirmwareUpdate()
        {
            ForceFirmwareUpdateViewModel viewModel = ForceFirmwareUpdateViewModel.Create(ViewModelLocator.CommonServices, this);
            ViewModelLocator.CommonServices.DialogService.ShowDialog("ForceFirmwareUpdate", viewModel);
        }

        private void StoreSettings()
        {
            (Device as ICanStoreSettings).StoreSettings();
        }

        #endregion
    }

    public class DeviceDevicesItemViewModel : BaseDevicesItemViewModel
    {
        #region [Private fields]

        private IDisposable subscription;

        #endregion

        #region [Ctor]
        public DeviceDevicesItemViewModel(DeviceViewModelBase device) 
            : base(device)
        {
            // The subscription is kept so Dispose can detach this row from the device's change
            // stream.
            subscription = device.OnPropertyChanged.Subscribe(OnPropertyChanged);
        }


        #endregion

        #region [Properies]
        /// <summary>
        /// The interfaces are checked on every read. An interface the device lacks yields an empty
        /// string, and the FirmwareVersionAvailable setter ignores the write.
        /// </summary>
        public override bool HasFirmwareVersion => Device is IContainsFirmwareVersion;
        public override string FirmwareVersion => HasFirmwareVersion ? (Device as IContainsFirmwareVersion).FirmwareVersion : string.Empty;

        public override bool HasBootloaderVersion => Device is IContainsBootloaderVersion;
        public override string BootloaderVersion => HasBootloaderVersion ? (Device as IContainsBootloaderVersion).BootloaderVersion : string.Empty;

        public override bool IsFirmwareUpdateable => Device is IFirmwareUpdateable;
        public override string FirmwareVersionAvailable
        {
            get
            {
                return Device is IFirmwareUpdateable ? (Device as IFirmwareUpdateable).FirmwareVersionAvailable : string.Empty;
            }
            set
            {
                if (Device is IFirmwareUpdateable)
                    (Device as IFirmwareUpdateable).FirmwareVersionAvailable = value;
            }
        }

        #endregion

        public override void Dispose()
        {
            subscription.Dispose();
        }
    }

    public class DramLedSensorDevicesItemViewModel : BaseDevicesItemViewModel
    {
        #region [Private fields]

        private DramLedRgbProColorSensorViewModel sensor;
        private IDisposable subscription;

        #endregion

        #region [Ctor]
        public DramLedSensorDevicesItemViewModel(DeviceViewModelBase parentDevice, ISensorViewModel sensor)
            : base(parentDevice)
        {
            // Each occurrence of DRAM in the base display name is replaced by the sensor's own
            // name, so rows for several sensors on one device can be told apart.
            this.sensor = sensor as DramLedRgbProColorSensorViewModel;
            Name = Name.Replace("DRAM", this.sensor.Name);
            subscription = this.sensor.OnPropertyChanged.Subscribe(OnPropertyChanged);
        }

        #endregion

        #region [Properies]

        public DramLedRgbProColorSensorViewModel Sensor => sensor;
        /// <summary>
        /// These flags are true exactly when the sensor passed in is a
        /// DramLedRgbProColorSensorViewModel.
        /// </summary>
        public override bool HasFirmwareVersion => sensor != null;
        public override string FirmwareVersion => HasFirmwareVersion ? sensor.FirmwareVersion : string.Empty;

        public override bool HasBootloaderVersion => sensor != null;
        public override string BootloaderVersion => HasBootloaderVersion ? sensor.BootloaderVersion : string.Empty;

        public override bool IsFirmwareUpdateable => sensor != null;
        public override string FirmwareVersionAvailable
        {
            get
            {
                return Sensor.FirmwareVersionAvailable;
            }
            set
            {
                Sensor.FirmwareVersionAvailable = value;
            }
        }

        #endregion

        /// <summary>
        /// Detaches from the sensor's change stream opened in the constructor.
        /// </summary>
        public override void Dispose()
        {
            subscription.Dispose();
        }

    }
}
