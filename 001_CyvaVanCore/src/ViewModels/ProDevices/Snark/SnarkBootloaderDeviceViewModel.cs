/*
 * Drives a device that is in bootloader mode. It records the bootloader version the device
 * reports, sends a firmware file path to the device, and turns the progress messages that come
 * back into events. Control goes out through UpdateFirmware and the data service. Replies come in
 * through the constructor's subscription into ProcessDeviceData, which raises FirmwareProcess for
 * each percent value, FirmwareLoaded on reaching 100, and FirmwareUpdateError on an error message.
 * FirmwareVersion is a fixed string here and is not read from the device.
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
using CyvaVan.Core.Services;
using CyvaVan.Core.Services.Interfaces;

namespace CyvaVan.Core.ViewModels.ProDevices.Snark
{
    public class SnarkBootloaderDeviceViewModel : DeviceViewModelBase, IContainsBootloaderVersion, IContainsFirmwareVersion, IBootloaderFirmwareLoad, IFirmwareUpdateable
    {
        private readonly IAppCommonServices appCommonServices;
        /// <summary>
        /// Backing field for BootloaderVersion. It stays empty until the device reports a version.
        /// </summary>
        private string bootloadeVersion = string.Empty;
        private string firmwareVersionAvailable = string.Empty;
        /// <summary>
        /// Exposed to observers through OnSetVersion.
        /// </summary>
        private readonly Subject<string> onSetVersion = new Subject<string>();

        public SnarkBootloaderDeviceViewModel(DeviceInstance instance, IAppCommonServices services)
            : base(instance, services)
        {
            appCommonServices = services;
            // Only messages that pass IsThisDeviceData reach ProcessDeviceData.
            appCommonServices.DataService.Data.Where(IsThisDeviceData).Subscribe(ProcessDeviceData);
            Title = string.Empty;
        }

        public event EventHandler FirmwareUpdateError;
        public event EventHandler FirmwareLoaded;
        public event EventHandler<int> FirmwareProcess;

        public string FirmwareVersion
        {
            get
            {
                // The same constant is returned whatever the device reports.
                return "0.0.0";
            }
        }

        public string BootloaderVersion
        {
            get
            {
                return bootloadeVersion;
            }

            set
            {
                Set(ref bootloadeVersion, value);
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
            get
            {
                return firmwareVersionAvailable;
            }

            set
            {
                Set(ref firmwareVersionAvailable, value);
                // A "Self" change notification is raised on every assignment, after Set, whether
                // or not the value changed.
                this.RaisePropertyChanged("Self");
            }
        }

        /// <summary>
        /// The file path is converted to bytes and sent as the payload, under a token built with no
        /// controller type. Results arrive later as progress or error messages in
        /// ProcessDeviceData.
        /// </summary>
        public void UpdateFirmware(string filePath)
        {
            appCommonServices.DataService.SendControlData(new DeviceCommunicationData(InstanceKey,
                ProDevicePathTokenParser.Instance.CreateToken(),
                filePath.ConvertToBytes()));
        }

        private void ProcessDeviceData(DeviceCommunicationData data)
        {
            // The sensor type and the progress type are parsed separately from the same token, so
            // both checks below run for each message.
            var sensorType = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceSensorType>(data.DevicePathToken);
            if (sensorType == ProDeviceSensorType.BootloaderVersion)
            {
                BootloaderVersion = data.Data.ConvertStringFromBytes();
            }

            var progress = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceFirmwareUpdateProgressType>(data.DevicePathToken);
            switch (progress)
            {
                case ProDeviceFirmwareUpdateProgressType.Percents:
                    // For example, a payload of 99 raises only FirmwareProcess. A payload of 100
                    // raises FirmwareProcess and then FirmwareLoaded. Any value other than exactly
                    // 100, including one above it, never raises FirmwareLoaded.
                    var updateProgress = data.Data.ConvertIntFromBytes();
                    OnFirmwareProcess(updateProgress);
                    if (updateProgress == 100)
                    {
                        OnFirmwareLoaded();
                    }
                    break;
                // An error message raises only the error event. No progress event is raised for
                // it.
                case ProDeviceFirmwareUpdateProgressType.Error:
                    OnFirmwareUpdateError();
                    break;
            }
        }

        /// <summary>
        /// These helpers check for null first, because raising an event with no subscribers would
        /// throw NullReferenceException.
        /// </summary>
        private void OnFirmwareUpdateError()
        {
            if (FirmwareUpdateError != null)
            {
                FirmwareUpdateError(this, new EventArgs());
            }
        }

        private void OnFirmwareLoaded()
        {
            if (FirmwareLoaded != null)
            {
                FirmwareLoaded(this, new EventArgs());
            }
        }

        private void OnFirmwareProcess(int process)
        {
            if (FirmwareProcess != null)
            {
                FirmwareProcess(this, process);
            }
        }
    }
}
