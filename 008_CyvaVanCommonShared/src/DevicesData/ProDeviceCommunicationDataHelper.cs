/*
 * Turns user fan and LED settings for Pro devices into DeviceCommunicationData packets. Each
 * packet pairs a parent device, a path token from ProDevicePathTokenParser and a byte payload. Fan
 * packets take the fan index from the digits after '#' in the sensor's original name and choose a
 * controller type from the fan mode; curve modes become a set-point table converted to preset
 * data. LED packets read general and per-group strip settings, using defaults where the settings
 * source returns null, write a 3-byte header followed by fixed-size LedStripGroup records, and
 * join two strips' buffers into one Led8 payload. The class is static and keeps no state between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using CyvaVan.Common.DevicesDefinitions;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;
using SetPoints = CyvaVan.Common.DevicesDefinitions.AsetekCooler.CoolerFanProfile.SetPoints;

namespace CyvaVan.Common.Shared.DevicesData
{
    /// <summary>
    /// Helper class for creating communication data for Pro devices.
    /// </summary>
    public static class ProDeviceCommunicationDataHelper
    {
        /// <summary>
        /// Creates byte array from settings for sending to device.
        /// </summary>
        public static DeviceCommunicationData CreateFanCommunicationDataFromSettings(ConfigurableFanSetting settings, ProDeviceTempIndexType tempIndex)
        {
            // The packet is addressed to the device that owns the fan sensor, not to the sensor
            // itself.
            var parentDevice = settings.Sensor.ParentDevice;
            ProDeviceFanIndexType fanIndex = GetFanIndex(settings.Sensor);
            // Fixed, fixed-RPM and max modes send a single value under a token with no temperature
            // index. Every other mode falls through to the curve branch below.
            switch (settings.FanMode)
            {
                case ConfigurableFanMode.FanModeFixed:
                    // Fixed mode sends the user's Percentage under the fixed-duty controller type.
                    return new DeviceCommunicationData(parentDevice, ProDevicePathTokenParser.Instance.CreateToken(fanIndex, ProDeviceControllerType.FanFixedDutyControlType), settings.Percentage.ConvertToBytes());
                case ConfigurableFanMode.FanModeFixedRpm:
                    return new DeviceCommunicationData(parentDevice, ProDevicePathTokenParser.Instance.CreateToken(fanIndex, ProDeviceControllerType.FanFixedRpmControlType), settings.Speed.ConvertToBytes());
                case ConfigurableFanMode.FanModeMax:
                    // Max mode reuses the fixed-duty controller with a constant duty of 100, so no
                    // stored percentage is read.
                    return new DeviceCommunicationData(parentDevice, ProDevicePathTokenParser.Instance.CreateToken(fanIndex, ProDeviceControllerType.FanFixedDutyControlType), 100.ConvertToBytes());

                // Quiet and any unlisted mode share this branch; GetProDevicePoints throws
                // InvalidEnumArgumentException for modes it has no point set for.
                case ConfigurableFanMode.FanModeQuiet:
                default:
                    var data = GetProDevicePoints(settings.FanMode, settings.CustomModeSettings).PointsToProDevicePresetData().ConvertToBytes();
                    // Only the curve branch puts tempIndex into the token, because only a preset
                    // curve depends on a temperature source.
                    return new DeviceCommunicationData(parentDevice, ProDevicePathTokenParser.Instance.CreateToken(fanIndex, tempIndex, ProDeviceControllerType.PresetDataControlType), data);
            }
        }

        /// <summary>
        /// Creates byte communication data from settings with control type, fan index and mode settings
        /// </summary>
        public static DeviceCommunicationData CreateFanCommunicationDataFromSettings2(ConfigurableFanSetting settings, ProDeviceTempIndexType tempIndex)
        {
            var parentDevice = settings.Sensor.ParentDevice;
            // Apart from resolving the index through GetFanIndex2, this follows the same
            // mode-to-controller mapping as the method above.
            ProDeviceFanIndexType fanIndex = GetFanIndex2(settings.Sensor);
            switch (settings.FanMode)
            {
                case ConfigurableFanMode.FanModeFixed:
                    return new DeviceCommunicationData(parentDevice, ProDevicePathTokenParser.Instance.CreateToken(fanIndex, ProDeviceControllerType.FanFixedDutyControlType), settings.Percentage.ConvertToBytes());
                case ConfigurableFanMode.FanModeFixedRpm:
                    return new DeviceCommunicationData(parentDevice, ProDevicePathTokenParser.Instance.CreateToken(fanIndex, ProDeviceControllerType.FanFixedRpmControlType), settings.Speed.ConvertToBytes());
                case ConfigurableFanMode.FanModeMax:
                    return new DeviceCommunicationData(parentDevice, ProDevicePathTokenParser.Instance.CreateToken(fanIndex, ProDeviceControllerType.FanFixedDutyControlType), 100.ConvertToBytes());

                case ConfigurableFanMode.FanModeQuiet:
                default:
                    var data = GetProDevicePoints(settings.FanMode, settings.CustomModeSettings).PointsToProDevicePresetData().ConvertToBytes();
                    return new DeviceCommunicationData(parentDevice, ProDevicePathTokenParser.Instance.CreateToken(fanIndex, tempIndex, ProDeviceControllerType.PresetDataControlType), data);
            }
        }

        /// <summary>
        /// Creates byte array from settings for sending to device.
        /// </summary>
        public static byte[] CreateLedCommunicationDataFromSettings(LedStripGeneralSettings generalSettings, List<LedStripGroup> ledStripGroups)
        {
            // Every group takes the marshalled size of LedStripGroup, so the buffer is a fixed
            // header plus equal-size records.
            int size = Marshal.SizeOf(typeof(LedStripGroup));
            // When the mode is Off, no group records are written and the count byte is 0, whatever
            // the list holds.
            int count = generalSettings.LedStripMode == LedStripMode.Off ? 0 : ledStripGroups.Count;

            // Layout is mode, brightness, count, then the records; for example two groups of S
            // bytes give 2S + 3 bytes, and Off gives 3 bytes.
            int length = (count * size) + 3;

            byte[] data = new byte[length];

            int offset = 0;
            // The header stores the mode as a byte and the brightness as given; the count is
            // stored as a byte.
            data[0] = (byte)generalSettings.LedStripMode;
            data[1] = generalSettings.Brightness;
            data[2] = (byte)count;
            offset += 3;

            // With count 0 the loop is skipped and only the 3-byte header is returned.
            if (count > 0)
            {
                foreach (var stripGroup in ledStripGroups)
                {
                    offset = AddLedStrip(size, data, offset, stripGroup);
                }
            }

            return data;
        }

        /// <summary>
        /// Creates byte array from settings for sending to device.
        /// </summary>
        public static byte[] CreateJotunLedCommunicationDataFromSettings(
            LedStripGeneralSettings generalSettings,
            List<LedStripGroup> ledStripGroups,
            LedStripGroup logoLed,
            LedStripGroup ioLed)
        {
            // Delegates to the shared front-panel layout, which puts the logo and IO groups ahead
            // of the strip groups.
            return CreateFrontIOLedDataFromSettings(generalSettings, ledStripGroups, logoLed, ioLed);
        }

        /// <summary>
        /// Creates byte array from settings for sending to device.
        /// </summary>
        public static byte[] CreateCrystalLedCommunicationDataFromSettings(
            LedStripGeneralSettings generalSettings,
            List<LedStripGroup> ledStripGroups,
            LedStripGroup logoLed,
            LedStripGroup ioLed)
        {
            // Uses the same front-panel layout as the Jotun method.
            return CreateFrontIOLedDataFromSettings(generalSettings, ledStripGroups, logoLed, ioLed);
        }

        /// <summary>
        /// Creates byte array from settings for sending to device.
        /// </summary>
        private static byte[] CreateFrontIOLedDataFromSettings(
            LedStripGeneralSettings generalSettings,
            List<LedStripGroup> ledStripGroups,
            LedStripGroup logoLed,
            LedStripGroup ioLed)
        {
            int size = Marshal.SizeOf(typeof(LedStripGroup));
            int count = generalSettings.LedStripMode == LedStripMode.Off ? 0 : ledStripGroups.Count;

            // The logo and IO records are always added, even when the mode is Off. With three
            // strip groups of S bytes, the length is 5S + 3; with Off it is 2S + 3.
            int length = ((count + 2) * size) + 3;

            byte[] data = new byte[length];

            int offset = 0;
            data[0] = (byte)generalSettings.LedStripMode;
            data[1] = generalSettings.Brightness;
            // The count byte includes the two front records, so a device reading this header sees
            // count + 2 records.
            data[2] = (byte)(count + 2);
            offset += 3;

            // Order matters: logo first, then IO, then the strip groups, matching the count
            // written above.
            offset = AddLedStrip(size, data, offset, logoLed);
            offset = AddLedStrip(size, data, offset, ioLed);

            if (count > 0)
            {
                foreach (var stripGroup in ledStripGroups)
                {
                    offset = AddLedStrip(size, data, offset, stripGroup);
                }
            }

            return data;
        }

        /// <summary>
        /// Copies one serialized group into data at offset and returns the offset of the next free
        /// slot, so callers chain calls in order.
        /// </summary>
        private static int AddLedStrip(int size, byte[] data, int offset, LedStripGroup part)
        {
            byte[] generalLedSettingsArray = part.ConvertStructToBytes();
            // Exactly size bytes are copied; Array.Copy throws ArgumentException if the serialized
            // struct is shorter or the target has no room.
            Array.Copy(generalLedSettingsArray, 0, data, offset, size);
            offset += size;

            return offset;
        }

        /// <summary>
        /// Extension that casts each temperature to int and copies the fan values into a new array,
        /// pairing the two in the preset-data constructor.
        /// </summary>
        public static ProDeviceFanSpeedTempPresetData PointsToProDevicePresetData(this SetPoints pts)
        {
            return new ProDeviceFanSpeedTempPresetData(
                pts.Temp.Select(t => (int)t).ToArray(),
                pts.Fan.Select(p => p).ToArray());
        }

        public static ProDeviceFanIndexType GetFanIndex(SensorInstance fan)
        {
            // Converts the one-based number after '#' into a zero-based fan index, narrowed to a
            // byte before the enum cast.
            return (ProDeviceFanIndexType)(byte)GetIndexFromName(fan.OriginalName);
        }
		
        public static ProDeviceFanIndexType GetFanIndex2(SensorInstance fan)
        {
            return (ProDeviceFanIndexType)(byte)GetIndexFromName(fan.OriginalName);
        }

        /// <summary>
        /// Parses the text after the first '#' as an integer and subtracts one; for example "Fan
        /// #3" gives 2.
        /// </summary>
        public static int GetIndexFromName(string name)
        {
            int indexOfSeparator = name.IndexOf('#');
            // With no '#', IndexOf returns -1 and the whole name is parsed; text that is not an
            // integer makes int.Parse throw FormatException.
            return int.Parse(name.Substring(indexOfSeparator + 1)) - 1;
        }

        /// <summary>
        /// Creates initial communication data for LED stripe.
        /// </summary>
        public static DeviceCommunicationData CreateInitLedCommunicationDataFromSettings(ref DeviceInstance device, IReadableSettings settingsSource)
        {
            // Strips "LED #1" and "LED #2" are built in this order, so strip 1's bytes always come
            // first in the payload.
            byte[] led1 = CreateLedCommunicationData(ref device, settingsSource, 0);
            byte[] led2 = CreateLedCommunicationData(ref device, settingsSource, 1);

            // The two buffers are joined back to back with no separator; each keeps its own 3-byte
            // header.
            byte[] joinData = new byte[led1.Length + led2.Length];
            Buffer.BlockCopy(led1, 0, joinData, 0, led1.Length);
            Buffer.BlockCopy(led2, 0, joinData, led1.Length, led2.Length);

            // The token carries only the Led8 controller type, because the payload covers both
            // strips.
            return new DeviceCommunicationData(device, ProDevicePathTokenParser.Instance.CreateToken(ProDeviceControllerType.Led8ControlType), joinData);
        }

        /// <summary>
        /// Creates initial communication data for LED stripe.
        /// </summary>
        public static DeviceCommunicationData CreateInitRevenantLedCommunicationDataFromSettings(ref DeviceInstance device, IReadableSettings settingsSource)
        {
            byte[] led1 = CreateRevenantLedCommunicationData(ref device, settingsSource, 0);
            byte[] led2 = CreateRevenantLedCommunicationData(ref device, settingsSource, 1);

            byte[] joinData = new byte[led1.Length + led2.Length];
            Buffer.BlockCopy(led1, 0, joinData, 0, led1.Length);
            Buffer.BlockCopy(led2, 0, joinData, led1.Length, led2.Length);

            return new DeviceCommunicationData(device, ProDevicePathTokenParser.Instance.CreateToken(ProDeviceControllerType.Led8ControlType), joinData);
        }

        /// <summary>
        /// Creates initial communication data for LED stripe.
        /// </summary>
        public static DeviceCommunicationData CreateInitJotunLedCommunicationDataFromSettings(ref DeviceInstance device, IReadableSettings settingsSource)
        {
            // Logo and IO are front-panel groups named "Front" 1 and 2, with identifiers "1" and
            // "2".
            var logo = new SensorInstance(device, LedStripNamingRule.GetName("Front", 1), "1");
            var io = new SensorInstance(device, LedStripNamingRule.GetName("Front", 2), "2");

            // A missing group setting is replaced by a new settings object built for that sensor,
            // so the layout always has both front records.
            var logoGroupSettings = settingsSource.GetLedStripGroupSettings(logo) ?? new LedStripGroupSettings(logo);
            var ioGroupSettings = settingsSource.GetLedStripGroupSettings(io) ?? new LedStripGroupSettings(io);

            var logoGroup = logoGroupSettings.StripGroup;
            var ioGroup = ioGroupSettings.StripGroup;

            // Only strip 1 gets the front-panel layout, and its fallback default comes from
            // CreateJotunDefault.
            var strip = new SensorInstance(device, string.Format("{0} #{1}", "LED", 1));
            var generalLedSettings = settingsSource.GetLedStripGeneralSettings(strip) ?? LedStripGeneralSettings.CreateJotunDefault(strip, 0);

            // initialize LED strip group
            var ledStripGroups = new List<LedStripGroup>();
            // One group sensor is built per stored identifier, named by its one-based position in
            // the strip.
            for (int index = 0; index < generalLedSettings.StripGroupIdentifiers.Count; index++)
            {
                var ug = new SensorInstance(device, LedStripNamingRule.GetName(strip.OriginalName, index + 1), generalLedSettings.StripGroupIdentifiers[index]);
                var ugs = settingsSource.GetLedStripGroupSettings(ug) ?? new LedStripGroupSettings(ug);
                ledStripGroups.Add(ugs.StripGroup);
            }

            // Strip 1 uses the front-panel layout with logo and IO prepended.
            byte[] Led1 = CreateJotunLedCommunicationDataFromSettings(generalLedSettings, ledStripGroups, logoGroup, ioGroup);
            // Strip 2 uses the plain layout through CreateLedCommunicationData, so the two halves
            // have different record counts.
            byte[] Led2 = CreateLedCommunicationData(ref device, settingsSource, 1);

            byte[] joinData = new byte[Led1.Length + Led2.Length];
            Buffer.BlockCopy(Led1, 0, joinData, 0, Led1.Length);
            Buffer.BlockCopy(Led2, 0, joinData, Led1.Length, Led2.Length);

            return new DeviceCommunicationData(device, ProDevicePathTokenParser.Instance.CreateToken(ProDeviceControllerType.Led8ControlType), joinData);
        }

        /// <summary>
        /// Creates initial communication data for LED stripe.
        /// </summary>
        public static DeviceCommunicationData CreateInitCrystalLedCommunicationDataFromSettings(ref DeviceInstance device, IReadableSettings settingsSource)
        {
            var logo = new SensorInstance(device, LedStripNamingRule.GetName("Front", 1), "1");
            var io = new SensorInstance(device, LedStripNamingRule.GetName("Front", 2), "2");

            var logoGroupSettings = settingsSource.GetLedStripGroupSettings(logo) ?? new LedStripGroupSettings(logo);
            var ioGroupSettings = settingsSource.GetLedStripGroupSettings(io) ?? new LedStripGroupSettings(io);

            var logoGroup = logoGroupSettings.StripGroup;
            var ioGroup = ioGroupSettings.StripGroup;

            var strip = new SensorInstance(device, string.Format("{0} #{1}", "LED", 1));
            // This method matches the Jotun one except that strip 1 falls back to
            // CreateCrystalDefault.
            var generalLedSettings = settingsSource.GetLedStripGeneralSettings(strip) ?? LedStripGeneralSettings.CreateCrystalDefault(strip, 0);

            // initialize LED strip group
            var ledStripGroups = new List<LedStripGroup>();
            for (int index = 0; index < generalLedSettings.StripGroupIdentifiers.Count; index++)
            {
                var ug = new SensorInstance(device, LedStripNamingRule.GetName(strip.OriginalName, index + 1), generalLedSettings.StripGroupIdentifiers[index]);
                var ugs = settingsSource.GetLedStripGroupSettings(ug) ?? new LedStripGroupSettings(ug);
                ledStripGroups.Add(ugs.StripGroup);
            }

            // The Jotun method is called here; it delegates to the same front-panel layout as the
            // Crystal method.
            byte[] Led1 = CreateJotunLedCommunicationDataFromSettings(generalLedSettings, ledStripGroups, logoGroup, ioGroup);
            byte[] Led2 = CreateLedCommunicationData(ref device, settingsSource, 1);

            byte[] joinData = new byte[Led1.Length + Led2.Length];
            Buffer.BlockCopy(Led1, 0, joinData, 0, Led1.Length);
            Buffer.BlockCopy(Led2, 0, joinData, Led1.Length, Led2.Length);

            return new DeviceCommunicationData(device, ProDevicePathTokenParser.Instance.CreateToken(ProDeviceControllerType.Led8ControlType), joinData);
        }

        /// <summary>
        /// Creates LED communication data based on settings.
        /// </summary>
        private static byte[] CreateLedCommunicationData(ref DeviceInstance deviceInfo, IReadableSettings settingsSource, int index)
        {
            // Strip names are one-based: index 0 gives "LED #1".
            var strip = new SensorInstance(deviceInfo, string.Format("{0} #{1}", "LED", index + 1));
            // When nothing is stored, CreateDefault builds the settings from the strip and its
            // zero-based index.
            var generalLedSettings = settingsSource.GetLedStripGeneralSettings(strip) ?? LedStripGeneralSettings.CreateDefault(strip, index);

            // initialize LED strip group
            var ledStripGroups = new List<LedStripGroup>();
            // The group count comes from the general settings' identifier list, not from the
            // stored group settings.
            for (int i = 0; i < generalLedSettings.StripGroupIdentifiers.Count; i++)
            {
                var ug = new SensorInstance(deviceInfo, LedStripNamingRule.GetName(strip.OriginalName, i + 1), generalLedSettings.StripGroupIdentifiers[i]);
                var ugs = settingsSource.GetLedStripGroupSettings(ug) ?? new LedStripGroupSettings(ug);
                ledStripGroups.Add(ugs.StripGroup);
            }

            // Group records are serialized with the plain layout, so an Off mode sends just the
            // header.
            return CreateLedCommunicationDataFromSettings(generalLedSettings, ledStripGroups);
        }

        /// <summary>
        /// Creates LED communication data based on settings.
        /// </summary>
        private static byte[] CreateRevenantLedCommunicationData(ref DeviceInstance deviceInfo, IReadableSettings settingsSource, int index)
        {
            var strip = new SensorInstance(deviceInfo, string.Format("{0} #{1}", "LED", index + 1));
            // Differs from CreateLedCommunicationData only in falling back to
            // CreateRevenantDefault.
            var generalLedSettings = settingsSource.GetLedStripGeneralSettings(strip) ?? LedStripGeneralSettings.CreateRevenantDefault(strip, index);

            // initialize LED strip group
            var ledStripGroups = new List<LedStripGroup>();
            for (int i = 0; i < generalLedSettings.StripGroupIdentifiers.Count; i++)
            {
                var ug = new SensorInstance(deviceInfo, LedStripNamingRule.GetName(strip.OriginalName, i + 1), generalLedSettings.StripGroupIdentifiers[i]);
                var ugs = settingsSource.GetLedStripGroupSettings(ug) ?? new LedStripGroupSettings(ug);
                ledStripGroups.Add(ugs.StripGroup);
            }

            return CreateLedCommunicationDataFromSettings(generalLedSettings, ledStripGroups);
        }

        /// <summary>
        /// Maps a curve fan mode to its set-point table; fixed modes have no table here.
        /// </summary>
        private static SetPoints GetProDevicePoints(ConfigurableFanMode fanMode, CoolerCustomModeSettings customModeSettings)
        {
            switch (fanMode)
            {
                case ConfigurableFanMode.FanModeBalanced:
                    return ProFanDeviceCoolerPoints.Balanced;
                case ConfigurableFanMode.FanModePerformance:
                    return ProFanDeviceCoolerPoints.Performance;
                case ConfigurableFanMode.FanModeCustom:
                    // Custom mode builds its points from the user's stored custom settings instead
                    // of a built-in table.
                    return customModeSettings.ToSetPoints();
                case ConfigurableFanMode.FanModeDefault:
                case ConfigurableFanMode.FanModeQuiet:
                    return ProFanDeviceCoolerPoints.Quiet;
                default:
                    // Any mode not listed, including the fixed modes, throws here. The fan
                    // builders never reach this for fixed, fixed-RPM or max, because those return
                    // earlier.
                    throw new InvalidEnumArgumentException("FanMode without point set");
            }
        }

        /// <summary>
        /// Creates byte communication data with fan index and type.
        /// </summary>
        public static DeviceCommunicationData CreateFanDetectionTypeCommunicationData(ProDeviceFanDetectionTypeSettings settings)
        {
            DeviceInstance parentDevice;
            ProDeviceFanIndexType fanIndex;

            var fanSensor = settings.Sensor;
            parentDevice = fanSensor.ParentDevice;
            // Uses the same '#'-based index parsing as the fan speed packets.
            fanIndex = GetFanIndex(settings.Sensor);

            // The token has no temperature index; the payload is the selected detection type
            // converted to bytes.
            return new DeviceCommunicationData(parentDevice, ProDevicePathTokenParser.Instance.CreateToken(fanIndex, ProDeviceControllerType.FanDetectionType), settings.Type.ConvertToBytes());
        }
    }
}
