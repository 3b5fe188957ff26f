/*
 * Models a cooler in the device cache: it turns incoming communication records into sensor
 * readings, device name, firmware version and firmware-update events, and turns pump, fan, LED,
 * direct-light, save and firmware requests into outgoing communication data. ProcessData routes
 * each incoming record by the sensor type parsed from its path token. Outgoing settings come in
 * through ProcessSettingsForSensor, which picks the pump, fan or LED handler by sensor type. The
 * isInDirectNow flag is shared state: SetDirectLight sets it and processing LED settings clears
 * it.
 */
namespace CyvaVan.DeviceCache.Items.Devices
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common.DevicesDefinitions.AsetekCooler;
    using Common.DevicesDefinitions.Common;
    using Common.Shared.Communication;
    using Common.Shared.DataSerialization;
    using Common.Shared.DataSerialization.AsetekCooler;
    using Common.Shared.DevicesData;
    using Common.Shared.Settings;
    using Items.Settings;
    using Items.Settings.DirectLight;
    using Items.Settings.Led;
    using Items.Settings.Led.Enums;
    using Items.Settings.Pump;
    using Items.Devices.Interfaces;
    using Items.Sensors;
    using Items.Settings.Fan;
    using Items.Settings.Fan.Enums;
    using Newtonsoft.Json;

    internal class AsetekProDevice : BaseFirmwareUpdateSupportedDevice, ISaveToDeviceSupported, IDirectLightSupported
    {
        /// <summary>
        /// Capability key that the constructor publishes with the value true.
        /// </summary>
        private const string IndeterminateFirmwareProgressKey = "indeterminate-firmware-progress";
        /// <summary>
        /// True after SetDirectLight runs. It becomes false again when LED sensor settings go
        /// through ProcessSettingsForSensor.
        /// </summary>
        private bool isInDirectNow;

        internal AsetekProDevice(string id, ICommunicationProvider communicationProvider)
            : base(id, communicationProvider)
        {
            // Replaces Capabilities with a dictionary that holds only the indeterminate-progress
            // entry.
            this.Capabilities = new Dictionary<string, object> { { IndeterminateFirmwareProgressKey, true } };
        }

        [JsonIgnore]
        public Type DirectLightType => typeof(AsetekProDirectLight);

        [JsonIgnore]
        public bool IsInDirectNow => this.isInDirectNow;

        /// <summary>Gets a value indicating whether the device has external settings common to all measurements. If this is true - one and only one Temperature and FanPumpMode device setting is available for the entire device.</summary>
        protected override bool IsSingleExternalSettings => true;

        public bool CanSaveToDevice()
        {
            return true;
        }

        /// <summary>
        /// Sends a single StoreSettings command with an empty payload.
        /// </summary>
        public void SaveSettingsToDevice()
        {
            this.SendCommunicationData(this.HandleSaveSettings());
        }

        public void SetDirectLight(List<SensorDirectLightPair> directLights)
        {
            // The flag is set before anything is sent, so an empty list still marks the device as
            // being in direct mode.
            this.isInDirectNow = true;
            // Sends one packet per pair, in list order.
            foreach (SensorDirectLightPair sensorDirectLightPair in directLights)
            {
                this.SendCommunicationData(this.HandleDirectLight(sensorDirectLightPair));
            }
        }

        public override void SetDeviceInitialSettings()
        {
            // Base initial settings go out first, then the default fan curve.
            base.SetDeviceInitialSettings();
            this.SendCommunicationData(AsetekProCommunicationDataHelper.CreateFanDefaultCurveCommunicationData(this.GetDeviceInstance()));
        }

        public override void ProcessData(DeviceCommunicationData[] data)
        {
            foreach (DeviceCommunicationData deviceCommunicationData in data)
            {
                // The same path token is parsed again later for the fan number, so one token
                // carries both the sensor type and the fan index.
                var token = AsetekCoolerProPathTokenParser.Instance.GetEnumValue<AsetekCoolerProSensorType>(deviceCommunicationData.DevicePathToken);
                var sensorType = token;

                switch (sensorType)
                {
                    case AsetekCoolerProSensorType.Temperature:
                        // Reads the temperature as a float from the first four bytes, in the
                        // machine's byte order.
                        this.ProcessSensor(SensorType.Temperature, 0, BitConverter.ToSingle(deviceCommunicationData.Data, 0));
                        break;
                    case AsetekCoolerProSensorType.FanRpm:
                        var fanNumber = AsetekCoolerProPathTokenParser.Instance.GetEnumValue<AsetekCoolerProFanNumber>(deviceCommunicationData.DevicePathToken);
                        // RPM comes from a 16-bit unsigned value that is widened to float. The fan
                        // number parsed from the token becomes the sensor index.
                        this.ProcessSensor<float>(SensorType.Fan, (int)fanNumber, BitConverter.ToUInt16(deviceCommunicationData.Data, 0));
                        break;
                    case AsetekCoolerProSensorType.PumpRpm:
                        this.ProcessSensor<float>(SensorType.Pump, 0, BitConverter.ToUInt16(deviceCommunicationData.Data, 0));
                        break;
                    case AsetekCoolerProSensorType.DeviceName:
                        this.DeviceName = ByteDataDeserializer.ConvertStringFromBytes(deviceCommunicationData.Data);
                        break;
                    case AsetekCoolerProSensorType.FirmwareVersion:
                        // Joins each byte as a decimal number, so the payload {1, 2, 3} gives
                        // "1.2.3".
                        this.FirmwareVersion = string.Join(".", deviceCommunicationData.Data);
                        break;
                    case AsetekCoolerProSensorType.LedColor:
                        // The first three payload bytes are taken as red, green and blue.
                        this.ProcessSensor(SensorType.Led, 0, RgbColor.ConvertToStringFormat(deviceCommunicationData.Data[0], deviceCommunicationData.Data[1], deviceCommunicationData.Data[2]));
                        break;
                    case AsetekCoolerProSensorType.FirmwarePercentage:
                        var progress = deviceCommunicationData.Data[0];
                        // A value of 100 reports completion instead of progress. For example, 42
                        // is reported as progress and 100 triggers FirmwareUpdateCompleted.
                        if (progress == 100)
                        {
                            GlobalLocator.DeviceCache.FirmwareUpdateCompleted(this);
                        }
                        else
                        {
                            GlobalLocator.DeviceCache.FirmwareUpdateProgress(this, progress);
                        }

                        break;
                    case AsetekCoolerProSensorType.FirmwareError:
                        // Sensor types not listed in this switch are ignored, because there is no
                        // default case.
                        GlobalLocator.DeviceCache.FirmwareUpdateError(this, "Update error");
                        break;
                }
            }
        }

        protected override Type InternalGetDeviceSettings()
        {
            // Returns null because the device exposes no device-level settings type.
            return null;
        }

        /// <summary>
        /// Maps only pump, fan and LED sensors to settings types; every other type gets null.
        /// </summary>
        protected override Type InternalGetSensorSettings(SensorType type)
        {
            switch (type)
            {
                case SensorType.Pump:
                    return typeof(AsetekProPumpSettings);
                case SensorType.Fan:
                    return typeof(AsetekProFanSettings);
                case SensorType.Led:
                    return typeof(AsetekProLedSettings);
            }

            return null;
        }

        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForDevice(BaseSettings settingPair)
        {
            // Yields nothing, so device-level settings produce no traffic.
            yield break;
        }

        /// <summary>
        /// Not an iterator: for LED settings the flag is cleared when this method is called, not
        /// when the returned sequence is enumerated.
        /// </summary>
        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForSensor(SensorSettingPair settingPair)
        {
            switch (settingPair.Sensor.SensorType)
            {
                case SensorType.Pump:
                    return this.HandlePump(settingPair);
                case SensorType.Fan:
                    return this.HandleFan(settingPair);
                case SensorType.Led:
                    this.isInDirectNow = false;
                    return this.HandleLed(settingPair);
            }

            // Other sensor types produce an empty array.
            return new DeviceCommunicationData[0];
        }

        protected internal override DeviceCommunicationData ProcessExternalTemperatureForSensor(BaseSensor sensor, ITemperatureBasedSettings settings)
        {
            // Only fan sensors take an external temperature; any other sensor type throws
            // NotImplementedException.
            if (sensor.SensorType == SensorType.Fan)
            {
                return this.GetExternalTemperatureCommunicationData(sensor, settings, AsetekCoolerProPathTokenParser.Instance.CreateToken(ExternalTemperatureSetting.Fan));
            }

            throw new NotImplementedException("AsetekProDevice ProcessExternalTemperatureForSensor");
        }

        /// <summary>
        /// Sends the firmware path, serialized to bytes, as the payload of an UpdateFirmware
        /// command.
        /// </summary>
        protected override void OnFirmwareUpdate(string path)
        {
            this.SendCommunicationData(this.HandleFirmwareUpdate(path));
        }

        private DeviceCommunicationData HandleSaveSettings()
        {
            return new DeviceCommunicationData(this.GetDeviceInstance(), AsetekCoolerProPathTokenParser.Instance.CreateToken(AsetekCoolerProCommandType.StoreSettings), new byte[0]);
        }

        /// <summary>
        /// Iterator: the cast and the packet are built only when the caller enumerates the result.
        /// The payload is a single byte holding the numeric value of the pump mode.
        /// </summary>
        private IEnumerable<DeviceCommunicationData> HandlePump(SensorSettingPair setting)
        {
            var settings = setting.Settings as AsetekProPumpSettings;

            var pumpMode = settings.Mode;

            // PUMP DATA
            var data = new[]
                {
                    (byte)pumpMode
                };

            yield return new DeviceCommunicationData(
                this.GetDeviceInstance(),
                AsetekCoolerProPathTokenParser.Instance.CreateToken(AsetekCoolerProCommandType.PumpMode),
                data);
        }

        /// <summary>
        /// Also deferred until enumeration. The sensor index is narrowed to a byte, and the curve
        /// temperatures and percents are converted to double arrays before they are passed on with
        /// the product id, mode, RPM and percents.
        /// </summary>
        private IEnumerable<DeviceCommunicationData> HandleFan(SensorSettingPair setting)
        {
            var settings = setting.Settings as AsetekProFanSettings;
            var deviceInstance = this.GetDeviceInstance();

            yield return AsetekProCommunicationDataHelper.CreateFanCommunicationDataFromSettings(
                deviceInstance,
                (byte)setting.Sensor.Index,
                deviceInstance.DeviceTypeInfo.Pid,
                settings.Mode.ToConfigurableFanMode(),
                settings.PointsTemperatures.Select(x => (double)x).ToArray(),
                settings.PointsPercents.Select(x => (double)x).ToArray(),
                settings.Rpm,
                settings.Percents,
                50);
        }

        private IEnumerable<DeviceCommunicationData> HandleLed(SensorSettingPair setting)
        {
            var settings = setting.Settings as AsetekProLedSettings;
            // Colors are converted from their string form to RgbColor, and the helper's sequence
            // is returned unchanged.
            return AsetekProCommunicationDataHelper.CreateLedCommunicationDataFromSettings(
                this.GetDeviceInstance(),
                settings.Mode.ToAsetekProLedMode(),
                settings.Colors.Select(c => RgbColor.ConvertFromStringFormat(c)).ToList(),
                settings.Speed.ToAsetekCoolerProSpeedMode(),
                settings.Temperatures);
        }

        private DeviceCommunicationData HandleDirectLight(SensorDirectLightPair settings)
        {
            var asetekProDirectLight = settings.DirectLight as AsetekProDirectLight;
            var color = RgbColor.ConvertFromStringFormat(asetekProDirectLight.Color);
            // The payload is 11 bytes: 8 bytes from settings.Valid, then one byte each for red,
            // green and blue.
            var data = new byte[8 + 3];
            // Copies exactly 8 bytes of BitConverter output for Valid into offsets 0 to 7.
            Buffer.BlockCopy(BitConverter.GetBytes(settings.Valid), 0, data, 0, 8);
            // A color with red 255, green 128 and blue 0 ends the payload with 255, 128, 0.
            data[8] = color.Red;
            data[9] = color.Green;
            data[10] = color.Blue;
            return new DeviceCommunicationData(this.GetDeviceInstance(), AsetekCoolerProPathTokenParser.Instance.CreateToken(AsetekCoolerProCommandType.DirectLight),
                data);
        }

        private DeviceCommunicationData HandleFirmwareUpdate(string path)
        {
            return new DeviceCommunicationData(this.GetDeviceInstance(), AsetekCoolerProPathTokenParser.Instance.CreateToken(AsetekCoolerProCommandType.UpdateFirmware), ByteDataSerializer.ConvertToBytes(path));
        }
    }
}
