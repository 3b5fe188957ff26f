/*
 * Handles a device that is in bootloader mode. It sends a firmware file path, reports the
 * bootloader version, and relays update progress as events. UpdateFirmware writes the path bytes
 * to the device through the data service. The device's replies arrive through the constructor's
 * subscription in ProcessDeviceData. Percent messages raise FirmwareProcess, a value of exactly
 * 100 also raises FirmwareLoaded, and an error message raises FirmwareUpdateError. FirmwareVersion
 * returns a constant rather than a reported value.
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

namespace CyvaVan.Core.ViewModels.ProDevices.SpecOmega
{
    public class SpecOmegaBootloaderDeviceViewModel : DeviceViewModelBase, IContainsBootloaderVersion, IContainsFirmwareVersion, IBootloaderFirmwareLoad, IFirmwareUpdateable
    {
        private readonly IAppCommonServices appCommonServices;
        /// <summary>
        /// Backing field for BootloaderVersion. It stays empty until a bootloader version message
        /// is handled.
        /// </summary>
        private string bootloadeVersion = string.Empty;
        private string firmwareVersionAvailable = string.Empty;
        /// <summary>
        /// The subject is handed out unchanged through OnSetVersion.
        /// </summary>
        private readonly Subject<string> onSetVersion = new Subject<string>();

        public SpecOmegaBootloaderDeviceViewModel(DeviceInstance instance, IAppCommonServices services)
            : base(instance, services)
        {
            appCommonServices = services;
            // The filter keeps only this instance's messages. Each of them is handed to
            // ProcessDeviceData.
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
                // A fixed value is returned regardless of what the device sends.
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
                // The extra "Self" notification is raised unconditionally after Set, on every
                // assignment.
                this.RaisePropertyChanged("Self");
            }
        }

        /// <summary>
        /// The path string is converted to bytes and sent under a token with no controller type.
        /// Progress and errors come back asynchronously as messages.
        /// </summary>
        public void UpdateFirmware(string filePath)
        {
            appCommonServices.DataService.SendControlData(new DeviceCommunicationData(InstanceKey,
                ProDevicePathTokenParser.Instance.CreateToken(),
                filePath.ConvertToBytes()));
        }

        /// <summary>
        /// The bootloader version and progress checks are independent, so one message can trigger both.
        /// </summary>
        private void ProcessDeviceData(DeviceCommunicationData data)
        {
            var sensorType = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceSensorType>(data.DevicePathToken);
            if (sensorType == ProDeviceSensorType.BootloaderVersion)
            {
                // The payload bytes are decoded into the version string.
                BootloaderVersion = data.Data.ConvertStringFromBytes();
            }

            var progress = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceFirmwareUpdateProgressType>(data.DevicePathToken);
            switch (progress)
            {
                case ProDeviceFirmwareUpdateProgressType.Percents:
                    // The progress value is decoded from the payload bytes as an integer.
                    var updateProgress = data.Data.ConvertIntFromBytes();
                    OnFirmwareProcess(updateProgress);
                    // The progress event always fires before the loaded event. For example, 100
                    // raises FirmwareProcess(100) and then FirmwareLoaded, while 50 raises only
                    // FirmwareProcess(50).
                    if (updateProgress == 100)
                    {
                        OnFirmwareLoaded();
                    }
                    break;
                case ProDeviceFirmwareUpdateProgressType.Error:
                    // An error raises only FirmwareUpdateError. No progress value is reported with
                    // it.
                    OnFirmwareUpdateError();
                    break;
            }
        }

        /// <summary>
        /// These helpers check for null before invoking, because raising an event with no
        /// subscribers would throw.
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
                // Subscribers receive the raw integer from the device, with no range check.
                FirmwareProcess(this, process);
            }
        }
    }
}
