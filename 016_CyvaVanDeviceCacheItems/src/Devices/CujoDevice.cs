/*
 * Drives a cooler that speaks the platinum-device protocol. ProcessData decodes incoming packets
 * into several things: the device name, the firmware version, a model-based product id, per-index
 * sensor readings, firmware-update progress and a shared long-running-task counter.
 * ProcessSettingsForSensor turns fan and LED settings into one outgoing packet each. Every other
 * sensor kind gets null settings and no packets. Firmware-update and task events go to the global
 * device cache rather than being stored on the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

using CyvaVan.Common.DevicesDefinitions.Common;

using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.PlatinumDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.Settings;

using CyvaVan.DeviceCache.Items.Settings;
using CyvaVan.DeviceCache.Items.Settings.Led;
using CyvaVan.DeviceCache.Items.Settings.Led.Enums;
using CyvaVan.DeviceCache.Items.Settings.Fan;
using CyvaVan.DeviceCache.Items.Settings.Fan.Enums;
using CyvaVan.DeviceCache.Items.Sensors;


namespace CyvaVan.DeviceCache.Items.Devices
{
    internal class CujoDevice : BasePlatinumDevice
    {
        internal CujoDevice(string id, ICommunicationProvider communicationProvider) :
            base(id, communicationProvider)
        {
        }

        #region Communication methods

        public override void ProcessData(DeviceCommunicationData[] data)
        {
            foreach (DeviceCommunicationData item in data)
            {
                // The path token gives the sensor kind here and, for fan and pump packets, also
                // the index within that kind, so the same token is parsed twice.
                PlatinumDeviceSensorType sensorType = PlatinumDevicePathTokenParser.Instance.GetEnumValue<PlatinumDeviceSensorType>(item.DevicePathToken);

                switch (sensorType)
                {
                    case PlatinumDeviceSensorType.DeviceName:
                        this.DeviceName = ByteDataDeserializer.ConvertStringFromBytes(item.Data);
                        break;
                    case PlatinumDeviceSensorType.FirmwareVersion:
                        this.FirmwareVersion = ByteDataDeserializer.ConvertStringFromBytes(item.Data);
                        break;
                    case PlatinumDeviceSensorType.Model:
                        this.Capabilities["cue-pid"] = this.GetCuePid((CujoModel)item.Data[0]);
                        break;
                    case PlatinumDeviceSensorType.CujoGPUStatus:
                        // The first payload byte is cast straight to the status enum and recorded
                        // as index 0.
                        this.ProcessSensor<CujoGPUStatus>(SensorType.CujoGPUStatus, 0, (CujoGPUStatus)item.Data[0]);
                        break;
                    case PlatinumDeviceSensorType.FanSpeed:
                        PlatinumDeviceFanIndexType fanIndex = PlatinumDevicePathTokenParser.Instance.GetEnumValue<PlatinumDeviceFanIndexType>(item.DevicePathToken);
                        // Speed is read as an unsigned 16-bit value, widened to float, and filed
                        // under the fan index taken from the token.
                        this.ProcessSensor<float>(SensorType.Fan, (int)fanIndex, ByteDataDeserializer.ConvertUInt16FromBytes(item.Data));
                        break;
                    case PlatinumDeviceSensorType.PumpSpeed:
                        PlatinumDevicePumpIndexType pumpSpeedIndex = PlatinumDevicePathTokenParser.Instance.GetEnumValue<PlatinumDevicePumpIndexType>(item.DevicePathToken);
                        // Index 0 is reported as the CPU pump and any other index as the GPU pump,
                        // with the index still passed through; e.g. index 1 becomes the GPU pump
                        // at index 1.
                        this.ProcessSensor<float>(pumpSpeedIndex == 0 ? SensorType.CujoCPUPump : SensorType.CujoGPUPump, (int)pumpSpeedIndex, ByteDataDeserializer.ConvertUInt16FromBytes(item.Data));
                        break;
                    case PlatinumDeviceSensorType.PumpPower:
                        PlatinumDevicePumpIndexType pumpVoltageIndex = PlatinumDevicePathTokenParser.Instance.GetEnumValue<PlatinumDevicePumpIndexType>(item.DevicePathToken);
                        this.ProcessSensor<float>(pumpVoltageIndex == 0 ? SensorType.FanVoltage1 : SensorType.FanVoltage2, (int)pumpVoltageIndex, ByteDataDeserializer.ConvertFloatFromBytes(item.Data));
                        break;
                    case PlatinumDeviceSensorType.Led:
                        // An LED packet carries no value; it only registers the LED sensor at
                        // index 0 with a null reading.
                        this.ProcessSensor<string>(SensorType.Led, 0, null);
                        break;
                    case PlatinumDeviceSensorType.FirmwareError:                        
                        GlobalLocator.DeviceCache.FirmwareUpdateError(this, "Update error");
                        break;
                    case PlatinumDeviceSensorType.FirmwarePercentage:
                        byte value = (byte)item.Data[0];
                        // Exactly 100 ends the update and is not also reported as progress; e.g.
                        // 42 goes to progress, 100 to completion.
                        if (value == 100)
                        {
                            GlobalLocator.DeviceCache.FirmwareUpdateCompleted(this);                            
                        }
                        else
                        {
                            GlobalLocator.DeviceCache.FirmwareUpdateProgress(this, value);
                        }
                        break;
                    case PlatinumDeviceSensorType.NotifyLongRunningTask:
                        // Any non-zero first byte counts as a task starting (+1) and zero as one
                        // finishing (-1), so the shared counter stays balanced only when start and
                        // finish packets pair up.
                        GlobalLocator.DeviceCache.LongRunningTaskCount += ((UInt16)item.Data[0] != 0x00 ? 1 : -1);
                        break;
                }
            }
        }

        protected override System.Type InternalGetSensorSettings(SensorType type)
        {
            switch (type)
            {
                case SensorType.Fan:
                    return typeof(CujoFanSettings);

                case SensorType.Led:
                    return typeof(CujoLedSettings);

                default:
                    return null;
            }
        }

        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForSensor(SensorSettingPair settings)
        {
            switch (settings.Sensor.SensorType)
            {
                case SensorType.Fan:
                    return this.HandleFan(settings);

                case SensorType.Led:
                    // Applying hardware LED settings clears the direct-mode flag before the packet
                    // is built.
                    this.isInDirectNow = false;
                    return this.HandleLed(settings);

                default:
                    return new DeviceCommunicationData[0];
            }
        }

        /// <summary>
        /// As an iterator, nothing is built until the caller enumerates. It then yields exactly one
        /// fan packet for the sensor's index, using the device's product id and the converted mode
        /// and percents.
        /// </summary>
        protected IEnumerable<DeviceCommunicationData> HandleFan(SensorSettingPair setting)
        {
            CujoFanSettings settingsFan = setting.Settings as CujoFanSettings;
            DeviceInstance instance = this.GetDeviceInstance();

            yield return CujoCoolerCommunicationDataHelper.CreateFanCommunicationDataFromSettings(
                instance,
                (byte)setting.Sensor.Index,
                instance.DeviceTypeInfo.Pid,
                settingsFan.Mode.ToConfigurableFanMode(),
                settingsFan.Percents);

            yield break;
        }

        protected IEnumerable<DeviceCommunicationData> HandleLed(SensorSettingPair setting)
        {
            CujoLedSettings ledSettings = setting.Settings as CujoLedSettings;

            // Missing colour or temperature lists are treated as empty, and each colour string is
            // parsed to an RgbColor.
            List<RgbColor> colors = (ledSettings.Colors ?? new List<string>()).Select(RgbColor.ConvertFromStringFormat).ToList();
            List<int> temperatures = (ledSettings.Temperatures ?? new List<int>()).ToList();
            // Fan type is fixed to ML. Colour mode is alternating whenever at least one colour is
            // given; an empty or missing list selects random.
            PlatinumDeviceLedPreferences prefs = new PlatinumDeviceLedPreferences()
            {
                FanType = PlatinumCoolerFanType.ML,
                EffectType = ledSettings.EffectType.ToPlatinumDeviceLedEffectType(),
                ColorMode = colors.Count > 0 ? PlatinumDeviceLedColorMode.Alternating : PlatinumDeviceLedColorMode.Random,
                Speed = ledSettings.Speed.ToPlatinumDeviceLedEffectSpeed(),
                Direction = ledSettings.Direction.ToPlatinumDeviceLedEffectDirection(),
                Brightness = (byte)ledSettings.Brightness,
                Colors = colors.ToArray(),
                Temperatures = temperatures.ToArray(),
            };

            // The preferences are serialized into a single hardware-LED command packet for this
            // device instance.
            yield return new DeviceCommunicationData(
                this.GetDeviceInstance(),
                PlatinumDevicePathTokenParser.Instance.CreateToken(PlatinumDeviceCommandType.HardwareLed),
                prefs.ConvertToBytes());

            yield break;
        }

        /// <summary>
        /// Maps the reported model to the product id stored as a capability. The Pro model gets one
        /// fixed value, and every other model, including unknown ones, gets the other.
        /// </summary>
        private int GetCuePid(CujoModel model)
        {
            switch (model)
            {
                case CujoModel.Pro:
                    return unchecked((int)0x00200002);

                default:
                    return unchecked((int)0x00200001);
            }
        }

        #endregion
    }
}
