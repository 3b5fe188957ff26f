using System.Collections.Generic;
using Newtonsoft.Json;
using CyvaVan.DeviceCache.Items.Devices;
using CyvaVan.DeviceCache.Items.Sensors;
using CyvaVan.DeviceCache.Items.Settings;
using CyvaVan.DeviceCache.Items.Settings.Led;
using CyvaVan.DeviceCache.Services;

namespace CyvaVan.DeviceCache.Items.Settings.Led
{
    /// <summary>
    /// A factory class that will create the LED settings for various
    /// other LED settings.
    /// </summary>
    public static class BrightnessSettingsFactory
    {
        /// <summary>
        /// Converts a single brightness value into a list of sensor setting.
        /// </summary>
        /// <param name="value">The brightness value to convert.</param>
        /// <param name="deviceCache">The device cache the see if we are dealing with DRAM.</param>
        /// <returns>A list sensor setting.</returns>
        public static List<SensorSettingPair> ToSensorSetting(GlobalDeviceCache deviceCache, dynamic value)
        {
            // Holds one pair per matching sensor; sensors that are not DRAM LED sensors, or whose
            // JSON or cached settings fail to convert, add no entry, so an empty list is a valid
            // result.
            var sensorSettingList = new List<SensorSettingPair>();
            // Each parameter is a JSON property whose name is the sensor identifier and whose
            // value is the brightness object.
            foreach (dynamic p in value.parameters)
            {
                // We must have to grab the name separately since it's not part
                // of the same object.
                var sensorIdentifier = p.Name as string;
                var parentDevice = deviceCache.GetDeviceForSensor(sensorIdentifier);
                var sensor = deviceCache.GetSensor(sensorIdentifier);

                // If we are in here, it should be a dram device or have a DRAM
                // RGB setting.
                if (parentDevice is DramDevice && sensor is LedSensor)
                {
                    // Grab our current setting.
                    DramRgbProLedBrightnessSettings brightnessSettings = JsonConvert.DeserializeObject(p.Value.ToString(), typeof(DramRgbProLedBrightnessSettings)) as DramRgbProLedBrightnessSettings;
                    // The factory passed in returns null, so a sensor with no cached settings
                    // yields null here and is skipped rather than given fresh defaults.
                    DramRgbProLedSettings ledSettings = GlobalLocator.SettingsCache.GetSensorSettings(sensor, (type) => null) as DramRgbProLedSettings;

                    // If both conversions succeeded then we can set the
                    // LED settings without trashing the other settings.
                    if (brightnessSettings != null && ledSettings != null)
                    {
                        // Set the brightness value.
                        ledSettings.Brightness = brightnessSettings.Brightness;
                        // Marks the cached settings as a brightness-only change so the other LED
                        // settings on the object are kept as they were.
                        ledSettings.IsBrightnessOnly = true;

                        // Set the sensor setting pair for this setting
                        // if it is valid.
                        sensorSettingList.Add(new SensorSettingPair(sensor, ledSettings.Verify() ? ledSettings : null));
                    }
                }
            }

            // Pairs whose settings failed Verify carry null settings rather than being left out.
            return sensorSettingList;
        }

        /// <summary>
        /// Converts a single default brightness value into a list of sensor setting.
        /// </summary>
        /// <param name="value">The brightness value to convert.</param>
        /// <param name="deviceCache">The device cache the see if we are dealing with Pro devices.</param>
        /// <returns>A list sensor setting.</returns>
        public static List<SensorSettingPair> ToSensorDefaultSetting(GlobalDeviceCache deviceCache, dynamic value)
        {
            // Holds one pair per matching Pro LED sensor; anything else leaves the list untouched,
            // so it can come back empty.
            var sensorSettingList = new List<SensorSettingPair>();
            foreach (dynamic p in value.parameters)
            {
                // We must have to grab the name separately since it's not part
                // of the same object.
                var sensorIdentifier = p.Name as string;
                var parentDevice = deviceCache.GetDeviceForSensor(sensorIdentifier);
                var sensor = deviceCache.GetSensor(sensorIdentifier);

                // If we are in here, it should be a Pro device or have a Pro
                // RGB setting.
                if (parentDevice is BaseProDevice && sensor is LedSensor)
                {
                    // Grab our current setting.
                    ProDeviceLedBrightnessSettings brightnessSettings = JsonConvert.DeserializeObject(p.Value.ToString(), typeof(ProDeviceLedBrightnessSettings)) as ProDeviceLedBrightnessSettings;
                    // A null factory means a sensor with no cached settings is skipped rather than
                    // filled with defaults.
                    ProDeviceLedSettings ledSettings = GlobalLocator.SettingsCache.GetSensorSettings(sensor, (type) => null) as ProDeviceLedSettings;

                    // If both conversions succeeded then we can set the
                    // LED settings without trashing the other settings.
                    if (brightnessSettings != null && ledSettings != null)
                    {
                        // Only the two channels are carried over; every other property starts at
                        // its default value.
                        var defaultLedProSettings = new ProDeviceLedSettings()
                        {
                            ChannelOne = ledSettings.ChannelOne,
                            ChannelTwo = ledSettings.ChannelTwo
                        };

                        // Set the brightness values.
                        defaultLedProSettings.ChannelOne.Brightness = brightnessSettings.Brightness;
                        // Both channels get the same brightness, so a single request sets the
                        // whole device evenly.
                        defaultLedProSettings.ChannelTwo.Brightness = brightnessSettings.Brightness;

                        // Set the sensor setting pair for this setting
                        // if it is valid.
                        sensorSettingList.Add(new SensorSettingPair(sensor, defaultLedProSettings.Verify() ? defaultLedProSettings : null));
                    }
                }
            }

            return sensorSettingList;
        }
    }
}
