/*
 * Represents a hidden LED color sensor of a DRAM device that also tracks firmware and bootloader
 * versions and firmware-update progress. Incoming communication data goes through Parse, which
 * reads the path token to decide whether the bytes are a version string, a progress value or an
 * error flag. It then updates a property or raises one of the firmware events. Setting
 * FirmwareVersion also pushes a notification through the OnSetVersion observable. When a
 * FirmwareLoaded handler is attached, a completed update first clears all three version strings
 * and then raises the event.
 */
using CyvaVan.Common.DevicesDefinitions.Dram;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Dram;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.Services;
using System;
using System.Reactive.Subjects;

namespace CyvaVan.Core.ViewModels.Sensors
{
    public class DramLedRgbProColorSensorViewModel : LedColorSensorViewModelBase, ISelfParseCommunicationData
    {
        private string firmwareVersion;
        private string bootloaderVersion;
        private string firmwareVersionAvailable;
        /// <summary>
        /// The subject is both the source and the observable; it is exposed only as IObservable
        /// through OnSetVersion.
        /// </summary>
        private readonly Subject<string> onSetVersion = new Subject<string>();

        public DramLedRgbProColorSensorViewModel(DeviceViewModelBase parent, string sensorName, int index, IAppCommonServices appCommonServices)
            : base(parent, sensorName, appCommonServices, index)
        {
        }

        public event EventHandler FirmwareUpdateError;
        public event EventHandler FirmwareLoaded;
        public event EventHandler<int> FirmwareProcess;

        /// <summary>
        /// Always returns a new color built from (0, 255, 0), whatever the device reports.
        /// </summary>
        public override RgbColor MainLed
        {
            get { return new RgbColor(0, 255, 0); }
        }

        public string FirmwareVersion
        {
            get { return this.firmwareVersion; }
            private set
            {
                this.Set(ref this.firmwareVersion, value);
                // Subscribers receive an empty string, not the version, so they read
                // FirmwareVersion to get the value.
                this.onSetVersion.OnNext(string.Empty);
            }
        }

        public string BootloaderVersion
        {
            get { return this.bootloaderVersion; }
            private set { this.Set(ref this.bootloaderVersion, value); }
        }

        public override bool IsVisible
        {
            // Always reports this sensor as not visible.
            get { return false; }
        }

        public IObservable<string> OnSetVersion
        {
            get { return this.onSetVersion;}
        }

        public string FirmwareVersionAvailable
        {
            get { return this.firmwareVersionAvailable; }
            set { this.Set(ref this.firmwareVersionAvailable, value); }
        }

        public void Parse(DeviceCommunicationData data)
        {
            // Tokens that match none of the four handled types are ignored.
            var token = DramPathTokenParser.Instance.GetEnumValue<DramSensorType>(data.DevicePathToken);

            if (token == DramSensorType.FirmwareVersion)
            {
                this.FirmwareVersion = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
            }
            else if (token == DramSensorType.BootloaderVersion)
            {
                this.BootloaderVersion = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
            }
            else if (token == DramSensorType.FirmwareProgress)
            {
                // Only the first byte is read. Exactly 100 raises FirmwareLoaded, and any other
                // value is forwarded as progress; for example, 42 raises FirmwareProcess with 42.
                if (data.Data[0] == 100)
                {
                    this.OnFirmwareLoaded();
                }
                else
                {
                    this.OnFirmwareProcess(data.Data[0]);
                }
            }
            else if (token == DramSensorType.FirmwareError)
            {
                this.OnFirmwareUpdateError();
            }
        }

        public void UpdateFirmware(string path)
        {
        }

        private void OnFirmwareUpdateError()
        {
            if (this.FirmwareUpdateError != null)
            {
                this.FirmwareUpdateError(this, new EventArgs());
            }
        }

        private void OnFirmwareLoaded()
        {
            if (this.FirmwareLoaded != null)
            {
                this.FirmwareVersion = string.Empty;
                this.BootloaderVersion = string.Empty;
                this.FirmwareVersionAvailable = string.Empty;
                this.FirmwareLoaded(this, new EventArgs());
            }
        }

        private void OnFirmwareProcess(int process)
        {
            // Copying the delegate to a local before the null check means a handler removed
            // between the check and the call cannot leave a null to invoke.
            var changeHandler = this.FirmwareProcess;
            if (changeHandler != null)
            {
                changeHandler(this, process);
            }
        }
    }
}
