/*
 * Backs a two-strip LED device that also reports its firmware and bootloader versions and can be
 * told to start a firmware update. It subscribes to the shared data stream for messages addressed
 * to this instance and builds one strip sensor view model per strip through the factory.
 * ProcessData sorts each message by sensor type. Version messages set the version properties, the
 * first protocol message fixes the protocol, and color messages update a temperature-mode group.
 * Outgoing payloads from the base class are addressed to the LED controller, while
 * StartFirmwareUpdate sends its own request. Setting FirmwareVersion also pushes a signal through
 * OnSetVersion.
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
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Core.Services;
using CyvaVan.Core.Services.Interfaces;
using CyvaVan.Core.ViewModels.BarbudaAntigua;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.ProDevices.Snark
{
    public sealed class SnarkLedDeviceViewModel : BarbudaAntiguaLedDeviceViewModelBase, IFirmwareUpdateable, IContainsFirmwareVersion, IContainsBootloaderVersion, IDeviceFirmwareStart
    {
        /// <summary>
        /// Subscription to this device's messages, made in the constructor before the strips exist.
        /// </summary>
        private readonly IDisposable subscription;
        private string firmwareVersion = string.Empty;
        private string firmwareVersionAvailable = string.Empty;
        private string bootloaderVersion = string.Empty;
        /// <summary>
        /// The subject receives an empty string each time FirmwareVersion is set. Observers see it
        /// through OnSetVersion.
        /// </summary>
        private readonly Subject<string> onSetVersion = new Subject<string>();

        public SnarkLedDeviceViewModel(DeviceInstance instance, IAppCommonServices appCommonServices, SensorViewModelFactory factory)
            : base(instance, appCommonServices, factory)
        {
            Title = "Snark.Title";
            DeviceNameForSensorPrefix = "280X";
            // Messages handled before Led1 and Led2 are assigned find null strips, which
            // UpdateLedColor checks for.
            subscription = this.Services.DataService.Data.Where(IsThisDeviceData).Subscribe(ProcessData);
            // One ID instance is reused for both strips. Its LedIndex is Index0 during the first
            // factory call and Index1 during the second.
            var sensorID = new ProDeviceSensorID(ProDeviceSensorType.LedStrip);
            sensorID.LedIndex = ProDeviceLedStripIndexType.Index0;
            // The cast requires the factory to return a SnarkLedStripSensorViewModel for this ID.
            // Any other type throws InvalidCastException.
            Led1 = (SnarkLedStripSensorViewModel)factory.CreateProDeviceSensorViewModel(this, sensorID);
            sensorID.LedIndex = ProDeviceLedStripIndexType.Index1;
            Led2 = (SnarkLedStripSensorViewModel)factory.CreateProDeviceSensorViewModel(this, sensorID);
            // Both strips report dirty changes to the same handler.
            Led1.IsDirtyChanged += OnIsDirtyChanged;
            Led2.IsDirtyChanged += OnIsDirtyChanged;

            // Led1 must exist before it can be passed to be selected first.
            SelectFirstItem(Led1, false);
            // The argument is true only when at least one playback mode is Hardware. An empty list
            // gives false.
            StartEffectController(PlaybackModes.Any(m => m == ProDevicePlaybackMode.Hardware));
        }

        public string FirmwareVersion
        {
            get
            {
                return firmwareVersion;
            }

            set
            {
                Set(ref firmwareVersion, value);
                // The signal carries an empty string, so observers learn only that a version
                // arrived. It fires on every assignment, even when the value is unchanged.
                onSetVersion.OnNext(string.Empty);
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
                Set(ref bootloaderVersion, value);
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
                // A "Self" change notification follows every assignment, whether or not Set
                // changed the field.
                this.RaisePropertyChanged("Self");
            }
        }

        public override void ProcessData(DeviceCommunicationData data)
        {
            var proDeviceSensorType = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceSensorType>(data.DevicePathToken);
            // The unknown-type rule is the same as in the other LED device.
            switch (proDeviceSensorType)
            {
                case ProDeviceSensorType.FirmwareVersion:
                    // The payload bytes are decoded into the version string.
                    FirmwareVersion = data.Data.ConvertStringFromBytes();
                    break;
                case ProDeviceSensorType.BootloaderVersion:
                    BootloaderVersion = data.Data.ConvertStringFromBytes();
                    break;
                case ProDeviceSensorType.Protocol:
                    // Only the first protocol value is kept. An empty payload would throw when
                    // Data[0] is read.
                    if (Protocol == ProDeviceProtocol.Unknown)
                    {
                        Protocol = (ProDeviceProtocol)data.Data[0];
                    }
                    break;
                case ProDeviceSensorType.LedColor:
                    UpdateLedColor(data);
                    break;
                // Strip messages fall through without any effect.
                case ProDeviceSensorType.LedStrip:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The request carries an empty payload under the StartFirmwareUpdate controller token. No
        /// file data is sent with it.
        /// </summary>
        public void StartFirmwareUpdate(string path = null)
        {
            this.Services.DataService.SendControlData(new DeviceCommunicationData(InstanceKey,
                ProDevicePathTokenParser.Instance.CreateToken(ProDeviceControllerType.StartFirmwareUpdate),
                new byte[] { }));
        }

        protected override DeviceCommunicationData PrepareCommunicationData(byte[] data)
        {
            // Outgoing payloads from the base class are addressed to this instance's LED
            // controller.
            return new DeviceCommunicationData(InstanceKey, ProDevicePathTokenParser.Instance.CreateToken(ProDeviceControllerType.Led), data);
        }

        private void UpdateLedColor(DeviceCommunicationData data)
        {
            // The strip index and group index are both taken from the same path token as the
            // sensor type.
            ProDeviceLedStripIndexType ledIndex = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceLedStripIndexType>(data.DevicePathToken);
            int groupIndex = (int)ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceLedGroupIndexType>(data.DevicePathToken);

            // Index0 selects Led1; any other strip index selects Led2.
            LedStripSensorViewModelBase led = ledIndex == ProDeviceLedStripIndexType.Index0 ? Led1 : Led2;
            // For example, a groupIndex of 2 needs at least 3 groups. Otherwise the color is
            // dropped.
            if (led != null && led.LedStripGroups.Count > groupIndex)
            {
                LedStripGroupViewModel group = led.LedStripGroups[groupIndex];
                // Only groups in Temperature mode take the reported color.
                if (group.LedStripGroupMode == LedStripGroupMode.Temperature)
                {
                    group.TempControllableColor = new RgbColor(data.Data);
                }
            }
        }

        protected override void ShowProtocolCompatibilityWarning()
        {
            // The dialog text comes from a different warning key than the one used by the other
            // LED device.
            this.ShowDialog(this.Services.StringProvider.GetString("Antigua.ProtocolCompatibilityWarning"), this.Services.StringProvider.GetString("CopyTo"));
        }
    }
}
