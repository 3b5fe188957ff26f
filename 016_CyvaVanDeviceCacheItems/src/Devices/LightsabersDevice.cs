using System.Collections.Generic;

using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.DeviceCache.Items.Devices.Interfaces;
using CyvaVan.DeviceCache.Items.Sensors;
using CyvaVan.DeviceCache.Items.Settings;
using CyvaVan.DeviceCache.Items.Settings.Device.Enums;
using CyvaVan.DeviceCache.Items.Settings.Led.Enums;
using CyvaVan.DeviceCache.Items.Values;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.DeviceCache.Items.Settings.Led;

namespace CyvaVan.DeviceCache.Items.Devices
{
    /// <summary>Elmetec LT100 Device</summary>
    public class LightsabersDevice : BaseProDevice, IAutodetectSupported
    {
        /// <summary>Initializes a new instance of the LightsabersDevice class.</summary>
        /// <param name="id">The device id.</param>
        /// <param name="communicationProvider">The communication provider.</param>
        public LightsabersDevice(string id, ICommunicationProvider communicationProvider) : base(id, communicationProvider)
        {
            // This device also implements IAutodetectSupported, so callers can start LED
            // autodetection on it.
            DeviceName = "LT100 Smart Lighting Tower";
        }

        /// <summary>Processes the data.</summary>
        /// <param name="data">The data.</param>
        public override void ProcessData(DeviceCommunicationData[] data)
        {
            foreach (var communicationData in data)
            {
                ProDeviceSensorType sensorType = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceSensorType>(communicationData.DevicePathToken);

                switch (sensorType)
                {
                    case ProDeviceSensorType.FirmwareVersion:
                        FirmwareVersion = ByteDataDeserializer.ConvertStringFromBytes(communicationData.Data);
                        break;
                    case ProDeviceSensorType.BootloaderVersion:
                        BootloaderVersion = ByteDataDeserializer.ConvertStringFromBytes(communicationData.Data);
                        break;
                    case ProDeviceSensorType.Protocol:
                        Capabilities["protocol"] = GetProtocol(communicationData.Data[0]);
                        break;
                    case ProDeviceSensorType.ConnectionState:
                        State = (BaseDeviceConnectionState)communicationData.Data[0];
                        break;
                    // An AutodetectResult report ends autodetection: its first byte is the detected LED
                    // count, which is raised with this device's Id. An empty payload throws here.
                    case ProDeviceSensorType.AutodetectResult:
                        GlobalLocator.DeviceCache.RaiseAutodetectCompleted(new AutodetectResultInfo(Id, communicationData.Data[0]));
                        break;
                }
            }
        }

        /// <summary>Processes the settings for sensor.</summary>
        /// <param name="settings">The settings.</param>
        /// <returns>Communication devices data.</returns>
        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForSensor(SensorSettingPair settings)
        {
            if (settings.Sensor.SensorType == SensorType.Led)
            {
                // LED settings switch the device to hardware LED mode before the commands are
                // built; all other sensor types produce an empty command set.
                OnHardwareLed();
                return HandleLed(settings);
            }

            return new DeviceCommunicationData[0];
        }

        /// <summary>Starts leds autodetect.</summary>
        public void Autodetect()
        {
            // The command is only sent from here; the detected count comes back later through
            // ProcessData as an AutodetectResult report.
            SendCommunicationData(HandleAutodetect());
        }

        /// <summary>Starts leds autodetect.</summary>
        /// <returns>DeviceCommunicationData representing action.</returns>
        private DeviceCommunicationData HandleAutodetect()
        {
            // The autodetect command carries an empty payload; the token alone tells the device
            // what to do.
            DeviceCommunicationData data = new DeviceCommunicationData(
                GetDeviceInstance(),
                ProDevicePathTokenParser.Instance.CreateToken(ProDeviceControllerType.Autodetect), // autodetect token
                new byte[0]);

            return data;
        }

        /// <summary>Indicates whether LT100 supports autodetect.</summary>
        /// <returns>Always true.</returns>
        public bool CanAutodetect()
        {
            return true;
        }
    }
}
