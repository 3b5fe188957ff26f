/*
 * Specialises the pro-device base for one lighting kit: it fixes the display name at construction
 * and swaps in its own direct-light and LED settings types. It decodes incoming firmware,
 * bootloader, protocol and connection-state packets into device fields, and turns LED settings
 * into outgoing packets. Other sensor settings produce no outgoing data.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using CyvaVan.Common.DevicesDefinitions.Common;

using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Communication;

using CyvaVan.DeviceCache.Items.Settings;
using CyvaVan.DeviceCache.Items.Settings.Led;
using CyvaVan.DeviceCache.Items.Settings.Device.Enums;
using CyvaVan.DeviceCache.Items.Sensors;
using CyvaVan.DeviceCache.Items.Settings.DirectLight;


namespace CyvaVan.DeviceCache.Items.Devices
{
    public class BorealisDevice : BaseProDevice
    {
        public BorealisDevice(string id, ICommunicationProvider communicationProvider)
            : base(id, communicationProvider)
        {
            this.DeviceName = "ELMETEC Ambient Lighting Starter Kit";
        }

        #region Properties

        [JsonIgnore]
        public override Type DirectLightType { get { return typeof(BorealisDirectLight); } }

        #endregion

        protected override Type InternalGetSensorSettings(SensorType type)
        {
            // Only the LED lookup is overridden, so any other sensor type still resolves to
            // whatever the base class maps it to.
            if (type == SensorType.Led)
            {
                return typeof(BorealisLedSettings);
            }

            return base.InternalGetSensorSettings(type);
        }

        #region Communication methods

        public override void ProcessData(DeviceCommunicationData[] data)
        {
            foreach (DeviceCommunicationData item in data)
            {
                // Each packet's path token is parsed into a sensor kind. Kinds not listed below
                // are skipped silently, and a later packet of the same kind in the array
                // overwrites the earlier value.
                ProDeviceSensorType sensorType = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceSensorType>(item.DevicePathToken);

                switch (sensorType)
                {
                    case ProDeviceSensorType.FirmwareVersion:
                        this.FirmwareVersion = ByteDataDeserializer.ConvertStringFromBytes(item.Data);
                        break;
                    case ProDeviceSensorType.BootloaderVersion:
                        this.BootloaderVersion = ByteDataDeserializer.ConvertStringFromBytes(item.Data);
                        break;
                    case ProDeviceSensorType.Protocol:
                        // Only the first payload byte is read. It is mapped through GetProtocol
                        // and stored under the protocol capability key, replacing any previous
                        // entry.
                        this.Capabilities["protocol"] = this.GetProtocol(item.Data[0]);
                        break;
                    case ProDeviceSensorType.ConnectionState:
                        this.State = (BaseDeviceConnectionState)item.Data[0];
                        break;
                }
            }
        }

        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForSensor(SensorSettingPair settings)
        {
            if (settings.Sensor.SensorType == SensorType.Led)
            {
                this.OnHardwareLed();
                return this.HandleLed(settings);
            }
            return new DeviceCommunicationData[0];
        }

        #endregion
    }
}
