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

using CyvaVan.Module.ProDevices.Kauai;
using CyvaVan.DeviceCache.Items.Settings.Led;
using CyvaVan.Module.ProDevices;

namespace CyvaVan.DeviceCache.Items.Devices
{
    /// <summary>Elmetec Lighting Node CORE Device.</summary>
    public class KauaiDevice : BaseProDevice
    {
        /// <summary>Initializes a new instance of the KauaiDevice class.</summary>
        /// <param name="id">The device id.</param>
        /// <param name="communicationProvider">The communication provider.</param>
        public KauaiDevice(string id, ICommunicationProvider communicationProvider) : base(id, communicationProvider)
        {
            DeviceName = "Lighting Node CORE";
        }

        /// <summary>Processes the data.</summary>
        /// <param name="data">The data.</param>
        public override void ProcessData(DeviceCommunicationData[] data)
        {
            foreach (var communicationData in data)
            {
                // Tokens that parse to a sensor type this switch does not list are ignored, so
                // unknown reports leave the cached state unchanged.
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
                        // Protocol, ConnectionState and Model each read only the first data byte, so an
                        // empty payload for these tokens throws.
                        Capabilities["protocol"] = GetProtocol(communicationData.Data[0]);
                        break;
                    case ProDeviceSensorType.ConnectionState:
                        State = (BaseDeviceConnectionState)communicationData.Data[0];
                        break;
                    case ProDeviceSensorType.Model:
                        // The model byte is cast straight to KauaiModel, so a value with no
                        // matching member falls through to the default PID.
                        Capabilities["cue-pid"] = GetCuePid((KauaiModel)communicationData.Data[0]);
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
                // OnHardwareLed runs before the LED commands are built, so the switch to hardware
                // LED mode comes first; sensors other than LED produce no commands.
                OnHardwareLed();
                return HandleLed(settings);
            }

            return new DeviceCommunicationData[0];
        }

        /// <summary>Gets the cue id.</summary>
        /// <param name="model">The model.</param>
        /// <returns>The Cue PID. </returns>
        private int GetCuePid(KauaiModel model)
        {
            switch (model)
            {
                // The two Vengeance PC models get their own PIDs; every other model value, including
                // unknown ones, maps to 0x210000.
                case KauaiModel.VengeancePCPennywise: return 0x210001;
                case KauaiModel.VengeancePCBradbury: return 0x210002;
            }

            return 0x210000;
        }
    }
}
