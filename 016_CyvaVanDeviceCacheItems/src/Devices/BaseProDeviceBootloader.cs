/*
 * Handles a pro device while it runs its bootloader. Incoming communication data is decoded by
 * path token into one of three things: a bootloader version, a firmware update percentage or an
 * error text. Progress, completion and errors are reported to the global device cache. Starting a
 * firmware update sends the firmware file path to the hardware as a single message. The device has
 * no device or sensor settings, so the settings lookups return null and settings processing yields
 * nothing.
 */
using System;
using System.Collections.Generic;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.DeviceCache.Items.Devices.Interfaces;
using CyvaVan.DeviceCache.Items.Sensors;
using CyvaVan.DeviceCache.Items.Settings;

namespace CyvaVan.DeviceCache.Items.Devices
{
    public abstract class BaseProDeviceBootloader : BaseFirmwareUpdateSupportedDevice, ILimitedLifetimeObject
    {
        #region Public properties

        /// <summary>
        /// Kept out of JSON output. It holds the DateTime default until MarkAlive first sets it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public DateTime LifeLimit { get; private set; }

        #endregion

        #region C-tor

        protected BaseProDeviceBootloader(string id, ICommunicationProvider communicationProvider)
            : base(id, communicationProvider)
        {
        }

        #endregion

        #region Overriden methods

        public override void ProcessData(DeviceCommunicationData[] data)
        {
            // Pro device data: sensorType as first token, next subtokens - device specific (valueIndex, mode index etc.)
            foreach (DeviceCommunicationData deviceData in data)
            {
                // The token is first read as an update-progress type. Tokens that match none of
                // the three cases below are skipped, because the switch has no default.
                ProDeviceFirmwareUpdateProgressType updateType = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceFirmwareUpdateProgressType>(deviceData.DevicePathToken);

                switch (updateType)
                {
                    case ProDeviceFirmwareUpdateProgressType.Idle:
                        // In the idle case the same token is read a second time, as a sensor type.
                        // Only a bootloader version is stored; other idle information is ignored.
                        ProDeviceSensorType infoType = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceSensorType>(deviceData.DevicePathToken);

                        if (infoType == ProDeviceSensorType.BootloaderVersion)
                        {
                            BootloaderVersion = ByteDataDeserializer.ConvertStringFromBytes(deviceData.Data);
                        }
                        break;

                    case ProDeviceFirmwareUpdateProgressType.Percents:

                        int progress = ByteDataDeserializer.ConvertIntFromBytes(deviceData.Data);

                        // Only a value of exactly 100 counts as completion. For example, 99 is
                        // reported as progress and 100 as completion, while 101 would also be
                        // reported as progress.
                        if (progress == 100)
                        {
                            GlobalLocator.DeviceCache.FirmwareUpdateCompleted(this);
                        }
                        else
                        {
                            GlobalLocator.DeviceCache.FirmwareUpdateProgress(this, progress);
                        }
                        break;

                    case ProDeviceFirmwareUpdateProgressType.Error:
                        GlobalLocator.DeviceCache.FirmwareUpdateError(this, ByteDataDeserializer.ConvertStringFromBytes(deviceData.Data));
                        break;
                }
            }
        }

        protected override void OnFirmwareUpdate(string path)
        {
            //Prepare message for hw, which contains path to hex file
            this.SendCommunicationData(new DeviceCommunicationData(this.GetDeviceInstance(), ProDevicePathTokenParser.Instance.CreateToken(), ByteDataSerializer.ConvertToBytes(path)));
        }

        protected override Type InternalGetDeviceSettings()
        {
            return null;
        }

        protected override Type InternalGetSensorSettings(SensorType type)
        {
            return null;
        }

        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForDevice(BaseSettings settingPair)
        {
            yield break;
        }

        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForSensor(SensorSettingPair settingPair)
        {
            yield break;
        }

        public void MarkAlive()
        {
            // Each call sets the limit to five seconds after the call, in local time.
            this.LifeLimit = DateTime.Now.AddSeconds(5);
        }

        #endregion
    }
}
