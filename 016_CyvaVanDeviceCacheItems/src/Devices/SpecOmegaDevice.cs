/*
 * Handles a Pro-family device by its own rules instead of the base data handling. Incoming items
 * update the firmware version, bootloader version, protocol capability or connection state. Any
 * other type is ignored. LED sensors take SpecOmegaLedSettings, and only LED settings turn into
 * commands, after OnHardwareLed is signalled.
 */
using System.Collections.Generic;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.DeviceCache.Items.Settings;
using CyvaVan.DeviceCache.Items.Settings.Led;
using CyvaVan.DeviceCache.Items.Sensors;
using System;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;

namespace CyvaVan.DeviceCache.Items.Devices
{
    public class SpecOmegaDevice : BaseProDevice
    {
        public SpecOmegaDevice(string id, ICommunicationProvider communicationProvider) : base(id, communicationProvider)
        {
            DeviceName = "Spec Omega RGB";
        }

        protected override Type InternalGetSensorSettings(SensorType type)
        {
            if (type.Equals(SensorType.Led))
            {
                return typeof(SpecOmegaLedSettings);
            }

            return base.InternalGetSensorSettings(type);
        }

        /// <summary>
        /// Base ProcessData is not called, so only the four cases below have any effect.
        /// </summary>
        public override void ProcessData(DeviceCommunicationData[] data)
        {
            foreach (var communicationData in data)
            {
                ProDeviceSensorType proDeviceSensorType = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceSensorType>(communicationData.DevicePathToken);
                switch (proDeviceSensorType)
                {
                    // Firmware
                    case ProDeviceSensorType.FirmwareVersion:
                        FirmwareVersion = ByteDataDeserializer.ConvertStringFromBytes(communicationData.Data);
                        break;
                    case ProDeviceSensorType.BootloaderVersion:
                        BootloaderVersion = ByteDataDeserializer.ConvertStringFromBytes(communicationData.Data);
                        break;
                    case ProDeviceSensorType.Protocol:
                        // Protocol and connection state use the first payload byte only, so these
                        // items need a non-empty payload.
                        Capabilities["protocol"] = GetProtocol(communicationData.Data[0]);
                        break;
                    case ProDeviceSensorType.ConnectionState:
                        // The raw byte is cast straight to the enum with no range check.
                        State = (Settings.Device.Enums.BaseDeviceConnectionState)communicationData.Data[0];
                        break;
                }
            }
        }

        /// <summary>
        /// OnHardwareLed runs before the LED commands are built. Any non-LED setting yields an
        /// empty array.
        /// </summary>
        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForSensor(SensorSettingPair settings)
        {
            if (settings.Sensor.SensorType == SensorType.Led)
            {
                OnHardwareLed();
                return HandleLed(settings);
            }

            return new DeviceCommunicationData[] { };
        }
    }
}
