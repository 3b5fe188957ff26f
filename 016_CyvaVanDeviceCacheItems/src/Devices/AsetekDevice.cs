/*
 * Drives a liquid cooler by decoding its readings into sensors and turning sensor settings into
 * controller commands. ProcessData reads each item's path token and stores temperature, fan rpm,
 * pump rpm, LED colour, device name or firmware version. ProcessSettingsForSensor sends LED, pump
 * and fan settings to HandleLed, HandlePump and HandleFan. Each of these is an iterator that
 * builds one command when the caller enumerates it. InternalGetSensorSettings names the settings
 * class each sensor expects, and those handlers cast to the same classes. Saving to the device's
 * own memory is a separate store command, offered only for three product ids.
 */
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.AsetekCooler;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.DeviceCache.Items.Devices.Interfaces;
using CyvaVan.DeviceCache.Items.Sensors;
using CyvaVan.DeviceCache.Items.Settings;
using CyvaVan.DeviceCache.Items.Settings.Fan;
using CyvaVan.DeviceCache.Items.Settings.Fan.Enums;
using CyvaVan.DeviceCache.Items.Settings.Led;
using CyvaVan.DeviceCache.Items.Settings.Pump;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyvaVan.DeviceCache.Items.Devices
{
    /// <summary>
    /// Aseteks implementation
    /// </summary>
    class AsetekDevice : BaseDevice, ISaveToDeviceSupported
    {
        #region Constructors

        internal AsetekDevice(string id, ICommunicationProvider communicationProvider)
            : base(id, communicationProvider)
        {
        }

        #endregion

        #region Protected 

        /// <summary>
        /// Reports true to the base class for every Asetek instance.
        /// </summary>
        protected override Boolean IsSingleExternalSettings
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region ISaveToDeviceSupported

        /// <summary>
        /// Only Pid 3080, 3081 and 3082 report support. Every other Pid returns false.
        /// </summary>
        public bool CanSaveToDevice()
        {
            switch (Pid)
            {
                case 3080:
                case 3081:
                case 3082:
                    {
                        return true;
                    }
            }

            return false;
        }

        /// <summary>
        /// Sends the store command without consulting CanSaveToDevice.
        /// </summary>
        public void SaveSettingsToDevice()
        {
            SendCommunicationData(HandleSaveSettings());
        }

        #endregion

        #region IDevice

        public override void ProcessData(DeviceCommunicationData[] data)
        {
            foreach (var dataItem in data)
            {
                var tokenItem = AsetekCoolerPathTokenParser.Instance.GetEnumValue<AsetekCoolerSensorType>(dataItem.DevicePathToken);

                switch (tokenItem)
                {
                    case AsetekCoolerSensorType.Temperature:
                        {
                            // The temperature is a 4-byte single read from offset 0 of the
                            // payload.
                            ProcessSensor(SensorType.Temperature, 0, BitConverter.ToSingle(dataItem.Data, 0));
                            break;
                        }
                    case AsetekCoolerSensorType.FanRpm:
                        {
                            // Rpm arrives as a 16-bit unsigned value at offset 0. The explicit
                            // float type argument stores it as a float, the same as the
                            // temperature sensor.
                            ProcessSensor<float>(SensorType.Fan, 0, BitConverter.ToUInt16(dataItem.Data, 0));
                            break;
                        }
                    case AsetekCoolerSensorType.PumpRpm:
                        {
                            ProcessSensor<float>(SensorType.Pump, 0, BitConverter.ToUInt16(dataItem.Data, 0));
                            break;
                        }
                    case AsetekCoolerSensorType.DeviceName:
                        {
                            DeviceName = ByteDataDeserializer.ConvertStringFromBytes(dataItem.Data);

                            break;
                        }

                    case AsetekCoolerSensorType.FirmwareVersion:
                        {
                            FirmwareVersion = ByteDataDeserializer.ConvertStringFromBytes(dataItem.Data);

                            break;
                        }
                    case AsetekCoolerSensorType.LedColor:
                        {
                            // The first three payload bytes are red, green and blue. They are
                            // stored in the RgbColor string form that HandleLed later parses back
                            // with ConvertFromStringFormat.
                            ProcessSensor(SensorType.Led, 0, CyvaVan.Common.Shared.Settings.RgbColor.ConvertToStringFormat(dataItem.Data[0], dataItem.Data[1], dataItem.Data[2]));
                            break;
                        }
                }
            }
        }

        #endregion

        #region BaseDevice IMplementation
        /// <summary>
        /// Null means the device has no device-level settings type. It matches
        /// ProcessSettingsForDevice, which emits nothing.
        /// </summary>
        protected override Type InternalGetDeviceSettings()
        {
            return null;
        }

        /// <summary>
        /// The classes returned here are the ones HandleLed, HandlePump and HandleFan cast to.
        /// Sensors without a case, such as Temperature, get null.
        /// </summary>
        protected override Type InternalGetSensorSettings(SensorType type)
        {
            switch (type)
            {
                case SensorType.Led:
                    {
                        return typeof(AsetekLedSettings);
                    }
                case SensorType.Pump:
                    {
                        return typeof(AsetekPumpSettings);
                    }
                case SensorType.Fan:
                    {
                        return typeof(AsetekFanSettings);
                    }
            }
            
            return null;
        }

        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForDevice(BaseSettings settingPair)
        {
            // Yields an empty sequence, so device-level settings never send a command.
            yield break;
        }

        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForSensor(SensorSettingPair settingPair)
        {
            switch (settingPair.Sensor.SensorType)
            {
                case SensorType.Led:
                    {
                        return HandleLed(settingPair);
                    }
                case SensorType.Pump:
                    {
                        return HandlePump(settingPair);
                    }
                case SensorType.Fan:
                    {
                        return HandleFan(settingPair);
                    }
            }

            // Sensors without a handler, such as Temperature, produce no commands.
            return EmptyOutput;
        }

        /// <summary>
        /// External temperature is supported only for the fan. The fan is addressed through the
        /// ExternalTemperatureSetting.Fan token, and any other sensor type throws.
        /// </summary>
        protected internal override DeviceCommunicationData ProcessExternalTemperatureForSensor(BaseSensor sensor, ITemperatureBasedSettings settings)
        {
            switch (sensor.SensorType)
            {
                case SensorType.Fan:
                    {
                        var externalToken = AsetekCoolerPathTokenParser.Instance.CreateToken(ExternalTemperatureSetting.Fan);

                        return GetExternalTemperatureCommunicationData(sensor, settings, externalToken);
                    }
            }
            
            throw new NotImplementedException("AsetekDevice ProcessExternalTemperatureForSensor");
        }

        #endregion

        #region Asetek internal methods

        private DeviceCommunicationData HandleSaveSettings()
        {
            // The store command carries an empty payload; the token alone tells the controller
            // what to do.
            var dataItem = new DeviceCommunicationData(GetDeviceInstance(), AsetekCoolerPathTokenParser.Instance.CreateToken(AsetekCoolerControllerType.StoreSettings), new byte[] { });

            return dataItem;
        }

        private IEnumerable<DeviceCommunicationData> HandleLed(SensorSettingPair setting)
        {
            var settings = setting.Settings as AsetekLedSettings;

            var currentColor = CyvaVan.Common.Shared.Settings.RgbColor.ConvertFromStringFormat(settings.Color);
            // An empty colour string marks the colour as not changing. That flag goes into byte
            // 12, or byte 15 for the warning colour.
            var currentIsChanging = !String.IsNullOrEmpty(settings.Color);

            var warningColor = CyvaVan.Common.Shared.Settings.RgbColor.ConvertFromStringFormat(settings.WarningColor);
            var warningIsChanging = !String.IsNullOrEmpty(settings.WarningColor);

            // The 16-byte payload holds the current RGB in bytes 0–2 and the warning RGB in bytes
            // 6–8. Byte 9 is the rounded Temperature, and bytes 12 and 15 are the change flags.
            // Bytes 3–5, 10, 11, 13 and 14 stay zero.
            byte[] data = new byte[16];

            data[0] = currentColor.Red;
            data[1] = currentColor.Green;
            data[2] = currentColor.Blue;

            data[6] = warningColor.Red;
            data[7] = warningColor.Green;
            data[8] = warningColor.Blue;
            data[9] = MathUtil.RoundToByte(settings.Temperature);

            // For example, a Color of "" with a non-empty WarningColor gives byte 12 = 0 and byte
            // 15 = 1.
            data[12] = currentIsChanging ? (byte)1 : (byte)0;
            data[15] = warningIsChanging ? (byte)1 : (byte)0;
           
            // Every LED setting change yields exactly one Led command.
            yield return new DeviceCommunicationData(GetDeviceInstance(), AsetekCoolerPathTokenParser.Instance.CreateToken(AsetekCoolerControllerType.Led), data);
            yield break;
        }

        private IEnumerable<DeviceCommunicationData> HandlePump(SensorSettingPair setting)
        {
            var settings = setting.Settings as AsetekPumpSettings;

            var mode = settings.Mode;
            // The payload is just the serialized mode value; pump settings carry nothing else.
            var data = ByteDataSerializer.ConvertToBytes(mode);

            yield return new DeviceCommunicationData(GetDeviceInstance(), AsetekCoolerPathTokenParser.Instance.CreateToken(AsetekCoolerControllerType.PumpMode), data);
            yield break;
        }

        private IEnumerable<DeviceCommunicationData> HandleFan(SensorSettingPair setting)
        {
            var settings = setting.Settings as AsetekFanSettings;
            var mode = settings.Mode;
            var data = ByteDataSerializer.ConvertToBytes(mode);

            // For Custom, every temperature point follows the mode bytes, then every percent
            // point, each rounded and cast to one byte. For example, temperatures [30, 40] and
            // percents [20, 60] append 30, 40, 20, 60.
            if(mode == AsetekFanMode.Custom)
            {
                var tempPoints = settings.PointsTemperatures.Select(p => (byte)MathUtil.Round(p)).ToArray();
                var percentPoints = settings.PointsPercents.Select(p => (byte)MathUtil.Round(p)).ToArray();
                data = data.Concat(tempPoints).Concat(percentPoints).ToArray();
            }

            // For Fixed, the serialized Percents value is appended. Any other mode sends the mode
            // bytes alone.
            if (mode == AsetekFanMode.Fixed)
            {
                data = data.Concat(ByteDataSerializer.ConvertToBytes(settings.Percents)).ToArray();
            }

            yield return new DeviceCommunicationData(GetDeviceInstance(), AsetekCoolerPathTokenParser.Instance.CreateToken(AsetekCoolerControllerType.FanMode), data.ToArray());
            yield break;
        }
        #endregion
    }
}
