/*
 * Drives a device with two LED strips. The constructor subscribes ProcessData to this device's
 * messages on the shared DataService stream, creates a view model for each strip through the
 * sensor factory and starts the effect controller. Incoming messages are sorted by the sensor type
 * in their path token: firmware and bootloader versions, the protocol level, and colours for
 * groups in Temperature mode. Outgoing LED payloads and the firmware-update command carry this
 * device's InstanceKey and a controller token.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Text;

using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.Services;
using CyvaVan.Core.Services.Interfaces;
using CyvaVan.Core.ViewModels.ProDevices;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.BarbudaAntigua.Antigua
{
    public sealed class AntiguaLedDeviceViewModel
        : BarbudaAntiguaLedDeviceViewModelBase, IFirmwareUpdateable, IContainsFirmwareVersion, IContainsBootloaderVersion, IDeviceFirmwareStart
    {
        /// <summary>
        /// The version strings start empty. ProcessData fills the firmware and bootloader versions,
        /// while FirmwareVersionAvailable is only assigned through its setter.
        /// </summary>
        private string firmwareVersion = String.Empty;

        private string firmwareVersionAvailable = String.Empty;

        private string bootloaderVersion = String.Empty;

        /// <summary>
        /// Backs OnSetVersion, which exposes it typed only as IObservable, so subscribers can
        /// listen to it without a method for pushing values.
        /// </summary>
        private System.Reactive.Subjects.Subject<string> onSetVersion
            = new System.Reactive.Subjects.Subject<string>();

        private readonly IDisposable subscription;

        public AntiguaLedDeviceViewModel(
            DeviceInstance instance,
            IAppCommonServices appCommonServices,
            SensorViewModelFactory factory)
            : base(instance, appCommonServices, factory)
        {
            Title = "Antigua.Title";

            DeviceNameForSensorPrefix = "LNP";

            // The subscription starts before Led1 and Led2 are created, so a LedColor message
            // handled in between finds a null strip and is dropped by the null check in
            // UpdateLedColor.
            subscription = this.Services.DataService.Data
                .Where(this.IsThisDeviceData)
                .Subscribe(this.ProcessData);

            // One id serves both factory calls, with only LedIndex changed: Index0 for Led1 and
            // Index1 for Led2.
            ProDeviceSensorID id = new ProDeviceSensorID(
                ProDeviceSensorType.LedStrip,
                ProDeviceFanIndexType.Index0,
                ProDeviceTempIndexType.Index0,
                ProDeviceVoltageIndexType.Voltage3V);
            id.LedIndex = ProDeviceLedStripIndexType.Index0;
            Led1 = ((AntiguaLedStripSensorViewModel)factory.CreateProDeviceSensorViewModel(this, id));

            id.LedIndex = ProDeviceLedStripIndexType.Index1;
            Led2 = ((AntiguaLedStripSensorViewModel)factory.CreateProDeviceSensorViewModel(this, id));

            // Both strips share one handler, so a dirty change on either strip reaches
            // OnIsDirtyChanged.
            this.Led1.IsDirtyChanged += this.OnIsDirtyChanged;
            this.Led2.IsDirtyChanged += this.OnIsDirtyChanged;
            this.SelectFirstItem((LedStripSensorViewModelBase)this.Led1, false);

            // The flag is true only when PlaybackModes contains Hardware.
            StartEffectController(PlaybackModes.Any((ProDevicePlaybackMode m) => m == ProDevicePlaybackMode.Hardware));
        }

        public string FirmwareVersion
        {
            get
            {
                return firmwareVersion;
            }
            set
            {
                Set(ref firmwareVersion, value, false, "FirmwareVersion");
                // OnNext runs unconditionally, so subscribers get an empty string on every
                // assignment, even one that leaves the value unchanged.
                onSetVersion.OnNext(String.Empty);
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
                Set(ref firmwareVersionAvailable, value, false, "FirmwareVersionAvailable");
                // Also raises a change under the name "Self", so bindings to that name
                // re-evaluate.
                RaisePropertyChanged("Self");
            }
        }

        public string BootloaderVersion
        {
            get
            {
                return bootloaderVersion;
            }
            set
            {
                Set(ref bootloaderVersion, value, false, "BootloaderVersion");
            }
        }

        public IObservable<string> OnSetVersion
        {
            get
            {
                return onSetVersion;
            }
        }

        /// <summary>
        /// Handles every message for this device; any sensor type not listed is ignored.
        /// </summary>
        public override void ProcessData(DeviceCommunicationData data)
        {
            ProDeviceSensorType type = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceSensorType>(data.DevicePathToken);
            switch (type)
            {
                case ProDeviceSensorType.FirmwareVersion:
                    FirmwareVersion = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
                    break;
                case ProDeviceSensorType.BootloaderVersion:
                    BootloaderVersion = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
                    break;
                case ProDeviceSensorType.Protocol:
                    // Only the first Protocol report is applied; once the value is no longer
                    // Unknown, later reports are ignored. The first payload byte is cast straight
                    // to the enum.
                    if (Protocol == ProDeviceProtocol.Unknown)
                    {
                        Protocol = (ProDeviceProtocol)data.Data[0];
                    }
                    break;
                case ProDeviceSensorType.LedColor:
                    this.UpdateLedColor(data);
                    break;
                // Strip messages are accepted and ignored.
                case ProDeviceSensorType.LedStrip:
                    break;
                default:
                    break;
            }
        }

        public void StartFirmwareUpdate(string path = null)
        {
            // The StartFirmwareUpdate token alone carries the command, so the payload is a
            // zero-length array.
            this.Services.DataService.SendControlData(new DeviceCommunicationData(
                this.InstanceKey,
                ProDevicePathTokenParser.Instance.CreateToken(
                    ProDeviceControllerType.StartFirmwareUpdate),
                new byte[0]
                ));
        }

        /// <summary>
        /// Outgoing LED bytes pass through unchanged, addressed with this device's InstanceKey
        /// under the Led controller token.
        /// </summary>
        protected override DeviceCommunicationData PrepareCommunicationData(byte[] data)
        {
            return new DeviceCommunicationData(
                this.InstanceKey,
                ProDevicePathTokenParser.Instance.CreateToken(
                    ProDeviceControllerType.Led),
                data);
        }

        private void UpdateLedColor(DeviceCommunicationData data)
        {
            // The strip and group indices are read from the same path token that gave the sensor
            // type.
            ProDeviceLedStripIndexType ledStripIndex = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceLedStripIndexType>(data.DevicePathToken);
            var ledGroupIndex = (int)ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceLedGroupIndexType>(data.DevicePathToken);

            // Index0 selects Led1, and any other strip value selects Led2.
            var ledStripVM = ledStripIndex == ProDeviceLedStripIndexType.Index0 ? Led1 : Led2;
            // A missing strip or an out-of-range group drops the message. For example, a strip
            // with two groups accepts indices 0 and 1, and index 2 fails Count > 2.
            if (ledStripVM != null && ledStripVM.LedStripGroups.Count > ledGroupIndex)
            {
                var group = ledStripVM.LedStripGroups[ledGroupIndex];
                // Only groups in Temperature mode take the reported colour; groups in other modes
                // keep their own.
                if (group.LedStripGroupMode == LedStripGroupMode.Temperature)
                {
                    group.TempControllableColor = new RgbColor(data.Data);
                }
            }
        }

        protected override void ShowProtocolCompatibilityWarning()
        {
            this.ShowDialog(
                this.Services.StringProvider.GetString("Antigua.ProtocolCompatibilityWarning"),
                this.Services.StringProvider.GetString("CopyTo"));
        }
    }
}
