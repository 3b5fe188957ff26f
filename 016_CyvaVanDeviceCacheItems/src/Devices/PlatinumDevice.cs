/*
 * Turns a sensor's settings into device commands for pump, fan and LED sensors.
 * ProcessSettingsForSensor dispatches on the sensor type to HandlePump, HandleFan or HandleLed.
 * Each handler casts the settings object to the Platinum settings type that
 * InternalGetSensorSettings names for that sensor, builds a payload, and yields one
 * DeviceCommunicationData addressed to GetDeviceInstance(). Any other sensor type has no settings
 * type and produces no commands. The handlers are virtual and can be overridden by subclasses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization.PlatinumDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.DeviceCache.Items.Sensors;
using CyvaVan.DeviceCache.Items.Settings;
using CyvaVan.DeviceCache.Items.Settings.Fan;
using CyvaVan.DeviceCache.Items.Settings.Fan.Enums;
using CyvaVan.DeviceCache.Items.Settings.Led;
using CyvaVan.DeviceCache.Items.Settings.Led.Enums;
using CyvaVan.DeviceCache.Items.Settings.Pump;

namespace CyvaVan.DeviceCache.Items.Devices
{
    internal class PlatinumDevice : BasePlatinumDevice
    {
        /// <summary>Initializes a new instance of the PlatinumDevice with given id.</summary>
        /// <param name="id">The id.</param>
        /// <param name="communicationProvider">The communication interface provider.</param>
        internal PlatinumDevice(string id, ICommunicationProvider communicationProvider)
            : base(id, communicationProvider)
        {
        }

        /// <summary>Internals the get sensor settings.</summary>
        /// <param name="type">The sensor type.</param>
        /// <returns>Type for the sensor.</returns>
        protected override Type InternalGetSensorSettings(SensorType type)
        {
            switch (type)
            {
                case SensorType.Fan:
                    return typeof(PlatinumFanSettings);
                case SensorType.Led:
                    return typeof(PlatinumLedSettings);
                case SensorType.Pump:
                    return typeof(PlatinumPumpSettings);
            }

            // Every sensor type other than Fan, Led and Pump gets null, meaning no settings class
            // exists for it.
            return null;
        }

        /// <summary>Processes the settings for sensor.</summary>
        /// <param name="settings">The settings.</param>
        /// <returns>Communication devices data.</returns>
        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForSensor(SensorSettingPair settings)
        {
            switch (settings.Sensor.SensorType)
            {
                case SensorType.Pump:
                    return HandlePump(settings);
                case SensorType.Fan:
                    return HandleFan(settings);
                case SensorType.Led:
                    // The inherited isInDirectNow flag is cleared each time LED settings are
                    // processed, before the hardware LED command is built.
                    isInDirectNow = false;
                    return HandleLed(settings);
            }

            // Unsupported sensor types produce an empty sequence rather than null, so callers can
            // always enumerate the result.
            return new DeviceCommunicationData[0];
        }

        /// <summary>Handles device settings for fan.</summary>
        /// <param name="setting">The settings.</param>
        /// <returns>Enumerable collection of communication data.</returns>
        protected virtual IEnumerable<DeviceCommunicationData> HandleFan(SensorSettingPair setting)
        {
            // The as cast gives null when the settings are not PlatinumFanSettings, and the member
            // accesses below then throw; HandleLed and HandlePump behave the same way.
            var settings = setting.Settings as PlatinumFanSettings;
            DeviceInstance destDevice = GetDeviceInstance();
            // The curve points are widened to double arrays, and the product id is taken from the
            // destination device's type info.
            DeviceCommunicationData communicationData = PlatinumCoolerCommunicationDataHelper.CreateFanCommunicationDataFromSettings(
                destDevice,
                (byte)setting.Sensor.Index,
                destDevice.DeviceTypeInfo.Pid,
                settings.Mode.ToConfigurableFanMode(),
                settings.PointsTemperatures.Select(i => (double)i).ToArray(),
                settings.PointsPercents.Select(i => (double)i).ToArray(),
                settings.Rpm,
                settings.Percents,
                50,
                settings.HasExternalTemperatureSensor(this));

            // These handlers are iterators, so the cast and payload building run only when the
            // caller enumerates the result, and any exception surfaces there.
            yield return communicationData;
        }

        /// <summary>Handles device settings for led.</summary>
        /// <param name="setting">The settings.</param>
        /// <returns>Enumerable collection of communication data.</returns>
        protected virtual IEnumerable<DeviceCommunicationData> HandleLed(SensorSettingPair setting)
        {
            var settings = setting.Settings as PlatinumLedSettings;

            // A null color list is treated as empty, and each string is parsed into an RgbColor.
            var colors = (settings.Colors ?? new List<string>())
                .Select(RgbColor.ConvertFromStringFormat)
                .ToList();

            // A null temperature list is likewise treated as empty.
            var temperatures = (settings.Temperatures ?? new List<int>())
                .ToList();

            // ColorMode depends on the parsed colors: two colors give Alternating, while none
            // (including a null list) gives Random.
            var preferences = new PlatinumDeviceLedPreferences()
            {
                FanType = settings.FanType.ToPlatinumCoolerFanType(),
                EffectType = settings.EffectType.ToPlatinumDeviceLedEffectType(),
                ColorMode = colors.Count > 0 ? PlatinumDeviceLedColorMode.Alternating : PlatinumDeviceLedColorMode.Random,
                Speed = settings.Speed.ToPlatinumDeviceLedEffectSpeed(),
                Direction = settings.Direction.ToPlatinumDeviceLedEffectDirection(),
                Brightness = (byte)settings.Brightness,
                Colors = colors.ToArray(),
                Temperatures = temperatures.ToArray()
            };

            // The preferences are serialized with ConvertToBytes and sent under the HardwareLed
            // command token.
            var command = new DeviceCommunicationData(
                GetDeviceInstance(),
                PlatinumDevicePathTokenParser.Instance.CreateToken(PlatinumDeviceCommandType.HardwareLed),
                preferences.ConvertToBytes());

            yield return command;
        }

        /// <summary>Handles device settings for pump.</summary>
        /// <param name="setting">The settings.</param>
        /// <returns>Enumerable collection of communication data.</returns>
        protected virtual IEnumerable<DeviceCommunicationData> HandlePump(SensorSettingPair setting)
        {
            var settings = setting.Settings as PlatinumPumpSettings;
            PlatinumPumpMode mode = settings.Mode;
            // The pump payload is a single byte holding the numeric value of the selected
            // PlatinumPumpMode.
            var data = new byte[] { (byte)mode };

            // The pump mode byte is sent under the PumpChange command token.
            var command = new DeviceCommunicationData(
                GetDeviceInstance(),
                PlatinumDevicePathTokenParser.Instance.CreateToken(PlatinumDeviceCommandType.PumpChange),
                data);

            yield return command;
        }
    }
}
