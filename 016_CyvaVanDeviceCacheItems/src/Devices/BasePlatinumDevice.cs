/*
 * Platinum-family devices turn incoming communication records into cache updates and build the
 * outgoing command records for direct lighting, firmware update and settings storage. ProcessData
 * reads each record's path token once to pick the sensor kind, and for temperature, pump and fan
 * records reads it again for the sensor index. Readings go through ProcessSensor, while firmware
 * progress, errors and long-running-task notices go to GlobalLocator.DeviceCache. Each outgoing
 * record is built by a virtual Handle method and sent through SendCommunicationData, so derived
 * devices can change a payload without changing when it is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.PlatinumDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.DeviceCache.Items.Devices.Interfaces;
using CyvaVan.DeviceCache.Items.Sensors;
using CyvaVan.DeviceCache.Items.Settings;
using CyvaVan.DeviceCache.Items.Settings.DirectLight;
using Newtonsoft.Json;

namespace CyvaVan.DeviceCache.Items.Devices
{
    internal abstract class BasePlatinumDevice : BaseFirmwareUpdateSupportedDevice, IDirectLightSupported
    {
        #region Private and protected members

        /// <summary>
        /// Capability key that the constructor sets to true for every Platinum device.
        /// </summary>
        private const string IndeterminateFirmwareProgressKey = "indeterminate-firmware-progress";

        /// <summary>
        /// Set to true by SetDirectLight and exposed through IsInDirectNow; nothing in this class
        /// sets it back to false.
        /// </summary>
        protected bool isInDirectNow;

        #endregion

        #region Constructor

        /// <exclude />
        internal BasePlatinumDevice(string id, ICommunicationProvider communicationProvider)
            : base(id, communicationProvider)
        {
            // Replaces any base-class Capabilities with a dictionary that holds only the
            // indeterminate firmware progress flag.
            Capabilities = new Dictionary<string, object>();
            Capabilities[IndeterminateFirmwareProgressKey] = true;
        }

        #endregion

        #region IDirectLightSupported implementation

        [JsonIgnore]
        public Type DirectLightType
        {
            get
            {
                return typeof (PlatinumDeviceDirectLight);
            }
        }

        [JsonIgnore]
        public bool IsInDirectNow
        {
            get
            {
                return isInDirectNow;
            }
        }

        #endregion

        #region BaseDevice members

        /// <summary>
        /// Handles records one at a time in array order, and each record updates at most one piece
        /// of state. Tokens that map to no listed sensor type are skipped.
        /// </summary>
        public override void ProcessData(DeviceCommunicationData[] data)
        {
            foreach (DeviceCommunicationData communicationData in data)
            {
                var sensorType = PlatinumDevicePathTokenParser.Instance.GetEnumValue<PlatinumDeviceSensorType>(communicationData.DevicePathToken);

                switch (sensorType)
                {
                    case PlatinumDeviceSensorType.DeviceName:
                    {
                        DeviceName = ByteDataDeserializer.ConvertStringFromBytes(communicationData.Data);

                        break;
                    }
                    case PlatinumDeviceSensorType.FirmwareVersion:
                    {
                        FirmwareVersion = ByteDataDeserializer.ConvertStringFromBytes(communicationData.Data);

                        break;
                    }
                    case PlatinumDeviceSensorType.Temperature:
                    {
                        // The same token is parsed a second time, now as a pump index, and the
                        // enum's integer value becomes the sensor index passed to ProcessSensor.
                        PlatinumDevicePumpIndexType pumpType = PlatinumDevicePathTokenParser.Instance.GetEnumValue<PlatinumDevicePumpIndexType>(communicationData.DevicePathToken);
                        ProcessSensor(SensorType.Temperature, (int)pumpType, ByteDataDeserializer.ConvertFloatFromBytes(communicationData.Data));

                        break;
                    }
                    case PlatinumDeviceSensorType.PumpSpeed:
                    {
                        PlatinumDevicePumpIndexType pumpIndexType = PlatinumDevicePathTokenParser.Instance.GetEnumValue<PlatinumDevicePumpIndexType>(communicationData.DevicePathToken);
                            // The reading arrives as an unsigned 16-bit number and is widened to
                            // float so pump and fan speeds use the same float sensor path as
                            // temperatures.
                            ProcessSensor(SensorType.Pump, (int)pumpIndexType, (float)ByteDataDeserializer.ConvertUInt16FromBytes(communicationData.Data));

                        break;
                    }
                    case PlatinumDeviceSensorType.FanSpeed:
                    {
                        PlatinumDeviceFanIndexType fanIndexType = PlatinumDevicePathTokenParser.Instance.GetEnumValue<PlatinumDeviceFanIndexType>(communicationData.DevicePathToken);
                        ProcessSensor(SensorType.Fan, (int)fanIndexType, (float)ByteDataDeserializer.ConvertUInt16FromBytes(communicationData.Data));

                        break;
                    }
                    case PlatinumDeviceSensorType.Led:
                    {
                        // An LED record carries no value; it only registers LED sensor 0 with a
                        // null string value.
                        ProcessSensor<string>(SensorType.Led, 0, null);

                        break;
                    }
                    case PlatinumDeviceSensorType.FirmwareError:
                    {
                        GlobalLocator.DeviceCache.FirmwareUpdateError(this, "Update error");

                        break;
                    }
                    case PlatinumDeviceSensorType.FirmwarePercentage:
                    {
                        // Only the first payload byte is read. A value of exactly 100 completes
                        // the update, and any other value, including 0, is reported as progress.
                        byte progress = communicationData.Data[0];

                        if (progress == 100)
                        {
                            GlobalLocator.DeviceCache.FirmwareUpdateCompleted(this);
                        }
                        else
                        {
                            GlobalLocator.DeviceCache.FirmwareUpdateProgress(this, progress);
                        }

                        break;
                    }
                    case PlatinumDeviceSensorType.NotifyLongRunningTask:
                    {
                        // A nonzero first byte adds one to the shared long-running task count and
                        // a zero byte subtracts one, so every start notice needs a matching end
                        // notice to bring the count back.
                        GlobalLocator.DeviceCache.LongRunningTaskCount += communicationData.Data[0] != 0 ? 1 : -1;

                        break;
                    }
                    default:
                    {
                        break;
                    }
                }
            }
        }

        #endregion

        #region IDirectLightSupported implementation

        /// <summary>
        /// Marks the device as in direct mode before sending anything, then sends one DirectLed
        /// record per pair in list order. An empty list still sets the flag.
        /// </summary>
        public void SetDirectLight(List<SensorDirectLightPair> directLights)
        {
            isInDirectNow = true;

            foreach (SensorDirectLightPair directLightPair in directLights)
            {
                SendCommunicationData(HandleDirectLight(directLightPair));
            }
        }

        #endregion

        #region BaseDevice implementation

        /// <summary>
        /// Runs the base switch first, then sends the store command, so the save always follows the
        /// switch.
        /// </summary>
        public override void SwitchToHardware(Func<BaseSensor, bool> predicate)
        {
            base.SwitchToHardware(predicate);

            SaveSettingsToDevice();
        }

        #endregion

        #region BaseFirmwareUpdateSupportedDevice Members

        protected override Type InternalGetDeviceSettings()
        {
            return null;
        }

        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForDevice(BaseSettings settingPair)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Only fan and LED sensors can use an external temperature. Each gets its own token, and
        /// any other sensor type throws.
        /// </summary>
        protected internal override DeviceCommunicationData ProcessExternalTemperatureForSensor(BaseSensor sensor, ITemperatureBasedSettings settings)
        {
            SensorType type = sensor.SensorType;
            switch (type)
            {
                case SensorType.Fan:
                {
                    var fanFanToken = PlatinumDevicePathTokenParser.Instance.CreateToken(ExternalTemperatureSetting.Fan);
                    return GetExternalTemperatureCommunicationData(sensor, settings, fanFanToken);
                }
                case SensorType.Led:
                {
                    var ledFanToken = PlatinumDevicePathTokenParser.Instance.CreateToken(ExternalTemperatureSetting.Led);
                    return GetExternalTemperatureCommunicationData(sensor, settings, ledFanToken);
                }
                default:
                {
                    throw new NotImplementedException("PlatinumDevice ProcessExternalTemperatureForSensor");
                }
            }
        }

        protected override void OnFirmwareUpdate(string path)
        {
            SendCommunicationData(HandleFirmwareUpdate(path));
        }

        #endregion

        #region Private and protected methods

        protected virtual void SaveSettingsToDevice()
        {
            SendCommunicationData(HandleSaveSettings());
        }

        /// <summary>
        /// The firmware path string itself is serialized as the payload of the firmware-data
        /// command.
        /// </summary>
        protected virtual DeviceCommunicationData HandleFirmwareUpdate(string path)
        {
            return new DeviceCommunicationData(GetDeviceInstance(),
                                   PlatinumDevicePathTokenParser.Instance.CreateToken(PlatinumDeviceCommandType.PlatinumFirmwaresData), ByteDataSerializer.ConvertToBytes(path));
        }

        /// <summary>
        /// Payload layout is 8 header bytes taken from settings.Valid through BitConverter (machine
        /// byte order), then 3 bytes per color in red, green, blue order. For example, two colors
        /// give 8 + 2 * 3 = 14 bytes, with the colors at offsets 8 to 10 and 11 to 13.
        /// </summary>
        protected virtual DeviceCommunicationData HandleDirectLight(SensorDirectLightPair settings)
        {
            var directLight = settings.DirectLight as PlatinumDeviceDirectLight;
            List<RgbColor> colors = directLight.Colors.Select(RgbColor.ConvertFromStringFormat).ToList();

            var data = new byte[8 + (colors.Count * 3)];

            Buffer.BlockCopy(BitConverter.GetBytes(settings.Valid), 0, data, 0, 8);

            for (int i = 0; i < colors.Count; i++)
            {
                data[8 + (3 * i)] = colors[i].Red;
                data[8 + (3 * i) + 1] = colors[i].Green;
                data[8 + (3 * i) + 2] = colors[i].Blue;
            }

            return new DeviceCommunicationData(GetDeviceInstance(),
                PlatinumDevicePathTokenParser.Instance.CreateToken(PlatinumDeviceCommandType.DirectLed), data);
        }

        /// <summary>
        /// The store command carries an empty payload; the token alone names the operation.
        /// </summary>
        protected virtual DeviceCommunicationData HandleSaveSettings()
        {
            return new DeviceCommunicationData(GetDeviceInstance(),
                PlatinumDevicePathTokenParser.Instance.CreateToken(PlatinumDeviceCommandType.StoreInEEPROM), new byte[] { });
        }

        #endregion
    }
}
