/*
 * Pro-family devices answer LED settings, direct lighting, external temperature and firmware
 * update requests with command records addressed by ProDevicePathTokenParser tokens.
 * SetDirectLight turns on the direct-mode flag and sends one record per sensor pair, and
 * OnHardwareLed turns it off. The direct-light payload holds an 8-byte header followed by two
 * channel blocks that HandleChannelDirectLight writes in turn through a shared offset. LED
 * settings are sent to the instance from GetLedDeviceInstance, which subclasses can change; all
 * other records go to GetDeviceInstance.
 */
using System;
using System.Collections.Generic;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.DeviceCache.Items.Devices.Interfaces;
using CyvaVan.DeviceCache.Items.Sensors;
using CyvaVan.DeviceCache.Items.Settings;
using CyvaVan.DeviceCache.Items.Settings.DirectLight;
using CyvaVan.DeviceCache.Items.Settings.Led.Enums;
using Newtonsoft.Json;
using ProDeviceDirectLight = CyvaVan.DeviceCache.Items.Settings.DirectLight.ProDeviceDirectLight;
using ProDeviceLedSettings = CyvaVan.DeviceCache.Items.Settings.Led.ProDeviceLedSettings;

namespace CyvaVan.DeviceCache.Items.Devices
{
    public abstract class BaseProDevice : BaseFirmwareUpdateSupportedDevice, IDirectLightSupported, IProcessDefaultSensors
    {
        #region Private members

        /// <summary>
        /// Set by SetDirectLight and cleared by OnHardwareLed; IsInDirectNow reports it.
        /// </summary>
        private bool isInDirectNow;

        #endregion

        #region Constructor

        /// <exclude />
        protected BaseProDevice(string id, ICommunicationProvider communicationProvider) : base(id, communicationProvider)
        {
            Capabilities = new Dictionary<string, object>();
        }

        #endregion

        #region ISensors members

        /// <summary>
        /// LED sensors use ProDeviceLedSettings as their settings type, and every other sensor type
        /// has none (null).
        /// </summary>
        protected override Type InternalGetSensorSettings(SensorType type)
        {
            if (type == SensorType.Led)
            {
                return typeof (ProDeviceLedSettings);
            }

            return null;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Target for LED setting records only; by default it is the device's own instance.
        /// </summary>
        protected virtual CyvaVan.Common.DevicesDefinitions.Common.DeviceInstance GetLedDeviceInstance()
        {
            return GetDeviceInstance();
        }

        #endregion
        #region IProcessDefaultSensors

        /// <summary>
        /// Registers LED sensor 0 with a null value so the sensor exists before any data arrives.
        /// </summary>
        public void InitDefaultSensors()
        {
            ProcessSensor<string>(SensorType.Led, 0, null);
        }

        #endregion

        #region IDirectLightSupported implementation

        [JsonIgnore]
        public virtual Type DirectLightType
        {
            get { return typeof (ProDeviceDirectLight); }
        }

        [JsonIgnore]
        public bool IsInDirectNow
        {
            get
            {
                return isInDirectNow;
            }
        }

        public void SetDirectLight(List<SensorDirectLightPair> directLights)
        {
            isInDirectNow = true;

            foreach (SensorDirectLightPair directLigthtPair in directLights)
            {
                SendCommunicationData(HandleDirectLight(directLigthtPair));
            }
        }

        protected void OnHardwareLed()
        {
            isInDirectNow = false;
        }

        #endregion

        #region BaseFirmwareUpdateSupportedDevice members

        protected override void OnFirmwareUpdate(string path)
        {            
            SendCommunicationData(HandleFirmwareUpdate(path));
        }

        protected override Type InternalGetDeviceSettings()
        {
            return null;
        }

        /// <summary>
        /// Sends nothing for device-level settings: the iterator yields no records.
        /// </summary>
        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForDevice(BaseSettings settingPair)
        {
            yield break;
        }

        protected internal override DeviceCommunicationData ProcessExternalTemperatureForSensor(BaseSensor sensor, ITemperatureBasedSettings settings)
        {
            SensorType type = sensor.SensorType;

            switch (type)
            {
                case SensorType.Fan:
                {
                    var fanFanToken = ProDevicePathTokenParser.Instance.CreateToken(ExternalTemperatureSetting.Fan);
                    return GetExternalTemperatureCommunicationData(sensor, settings, fanFanToken);
                }
                case SensorType.Led:
                {
                    var ledFanToken = ProDevicePathTokenParser.Instance.CreateToken(ExternalTemperatureSetting.Led);
                    return GetExternalTemperatureCommunicationData(sensor, settings, ledFanToken);
                }
                default:
                {
                    throw new NotImplementedException("BaseProDevice ProcessExternalTemperatureForSensor");
                }
            }
        }

        #endregion

        #region Private and protected methods

        /// <summary>
        /// Maps a one-based protocol byte to a zero-based value, keeping 0 as 0. For example, 3
        /// gives 2, and both 0 and 1 give 0.
        /// </summary>
        protected int GetProtocol(byte serviceProtocol)
        {
            if (serviceProtocol == 0)
            {
                return 0;
            }

            return serviceProtocol - 1;
        }

        /// <summary>
        /// Yields exactly one NativeLed record whose payload comes from the LED settings serialized
        /// against this device.
        /// </summary>
        protected IEnumerable<DeviceCommunicationData> HandleLed(SensorSettingPair settings)
        {
            var ledSettings = settings.Settings as ProDeviceLedSettings;
            yield return
                new DeviceCommunicationData(GetLedDeviceInstance(),
                    ProDevicePathTokenParser.Instance.CreateToken(ProDeviceControllerType.NativeLed), ledSettings.GetBytes(this));
        }

        private DeviceCommunicationData HandleDirectLight(SensorDirectLightPair settings)
        {
            var directLight = settings.DirectLight as ProDeviceDirectLight;

            int offset = 0;
            int numChannelOne = directLight.ChannelOne != null ? directLight.ChannelOne.Colors.Count : 0;
            int numChannelTwo = directLight.ChannelTwo != null ? directLight.ChannelTwo.Colors.Count : 0;
            // The 12 fixed bytes are the 8-byte header plus 2 bytes (count and mode) for each of
            // the two channels, and each color adds 3. For example, three colors on channel one
            // and a null channel two give 9 + 0 + 12 = 21 bytes: header 0 to 7, count at 8, mode
            // at 9, colors 10 to 18, then 0 and 0 at 19 and 20.
            var data = new byte[numChannelOne * 3 + numChannelTwo * 3 + 12];

            Buffer.BlockCopy(BitConverter.GetBytes(settings.Valid), 0, data, 0, 8);
            offset += 8;

            // Channel one must be written first, because the device reads the blocks in offset
            // order.
            HandleChannelDirectLight(directLight.ChannelOne, ref data, ref offset);
            HandleChannelDirectLight(directLight.ChannelTwo, ref data, ref offset);

            return new DeviceCommunicationData(GetDeviceInstance(),
                ProDevicePathTokenParser.Instance.CreateToken(ProDeviceControllerType.DirectLight), data);
        }

        /// <summary>
        /// Writes the color count (kept in one byte) and the strip mode, then 3 bytes per color,
        /// and moves the offset past them. A null channel writes two zero bytes and no colors.
        /// </summary>
        private void HandleChannelDirectLight(ProDeviceDirectLightChannel channel, ref byte[] data, ref int offset)
        {
            data[offset++] = (byte)(channel != null ? channel.Colors.Count : 0);
            data[offset++] = (byte)(channel != null ? (int)GetLedStripMode(channel.ChannelType) : 0);

            for (int i = 0; channel != null && i < channel.Colors.Count; i++)
            {
                var color = RgbColor.ConvertFromStringFormat(channel.Colors[i]);

                data[offset++] = color.Red;
                data[offset++] = color.Green;
                data[offset++] = color.Blue;
            }
        }

        /// <summary>
        /// SpFan channels map to the SpFan strip mode and disconnected channels map to Off; any
        /// other channel type is treated as a plain RGB strip.
        /// </summary>
        private LedStripMode GetLedStripMode(ProDeviceLedChannelType type)
        {
            switch (type)
            {
                case ProDeviceLedChannelType.SpFan:
                {
                    return LedStripMode.RGBLedSpFan;
                }
                case ProDeviceLedChannelType.Disconnected:
                {
                    return LedStripMode.Off;
                }
                default:
                    return LedStripMode.RGBLedStrip;
            }
        }

        private DeviceCommunicationData HandleFirmwareUpdate(string path)
        {
            // The start-update command is sent with an empty payload.
            return new DeviceCommunicationData(GetDeviceInstance(),
                ProDevicePathTokenParser.Instance.CreateToken(ProDeviceControllerType.StartFirmwareUpdate), new byte[0]);
        }

        #endregion
    }
}
