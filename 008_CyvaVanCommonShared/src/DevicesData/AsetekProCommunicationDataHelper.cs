/*
 * Builds the command messages that configure an Asetek Pro cooler: fan curves, fixed fan speeds,
 * pump mode, LED effects, settings storage and firmware update. Each public method picks a command
 * type and packs a byte payload, and wraps both with the target device in a
 * DeviceCommunicationData. The settings-based overloads read the user's setting objects, take the
 * device from the sensor's ParentDevice, and pass plain values on to the lower-level overloads.
 * The LED builder yields a short ordered series of messages per mode instead of a single one. The
 * class keeps no mutable state, only one shared token parser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.AsetekCooler;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;

namespace CyvaVan.Common.Shared.DevicesData
{
    public static class AsetekProCommunicationDataHelper
    {
        /// <summary>
        /// Every message below gets its command token from this one shared parser instance.
        /// </summary>
        private static readonly AsetekCoolerProPathTokenParser TokenParser = AsetekCoolerProPathTokenParser.Instance;
        /// <summary>
        /// Returns the type's default value, not a message, when the device PID has no built-in
        /// curve, so callers must handle that result.
        /// </summary>
        public static DeviceCommunicationData CreateFanDefaultCurveCommunicationData(DeviceInstance device)
        {
            var tempPoints = new byte[0];
            var fanPoints = new byte[0];

            // These four values are not chosen by PID; every supported device gets the same
            // leading bytes.
            var fanMode0 = (byte)55;
            var fanMode1 = (byte)35;
            var fanMode2 = (byte)40;
            var fanMode3 = (byte)45;

            switch (device.DeviceTypeInfo.Pid)
            {
                case "0c15":
                    tempPoints = new byte[] { 28, 30, 32, 34, 36, 39, 41 };
                    fanPoints = new byte[] { 21, 27, 35, 40, 50, 72, 100 };
                    break;
                case "0c13":
                    tempPoints = new byte[] { 25, 27, 28, 29, 30, 31, 34 };
                    fanPoints = new byte[] { 38, 42, 46, 52, 65, 80, 100 };
                    break;
                case "0c12":
                case "0c16":
                    tempPoints = new byte[] { 25, 27, 28, 29, 30, 31, 34 };
                    fanPoints = new byte[] { 28, 33, 37, 40, 60, 80, 100 };
                    break;
                default:
                    return default(DeviceCommunicationData);
            }
            // The payload is 4 + 7 + 7 = 18 bytes: the four mode bytes in the order 0, 3, 2, 1,
            // then all temperature points, then all fan points. For PID "0c13" it starts 55, 45,
            // 40, 35, 25, 27, and so on.
            var data = new byte[] { fanMode0, fanMode3, fanMode2, fanMode1 }
                .Concat(tempPoints)
                .Concat(fanPoints)
                .ToArray();
            return new DeviceCommunicationData(
                device,
                TokenParser.CreateToken(AsetekCoolerProCommandType.SetDefaultFanCurve),
                data);
        }
        /// <summary>
        /// The payload always starts with the fan index. Curve modes then add every temperature
        /// byte followed by every fan byte; fixed, max and zero-RPM modes send the index plus one
        /// value.
        /// </summary>
        public static DeviceCommunicationData CreateFanCommunicationDataFromSettings(
            DeviceInstance parent,
            byte index,
            string pid,
            ConfigurableFanMode mode,
            double[] temperatures,
            double[] percentages,
            int speed,
            int percentage,
            int zeroRpmTemp)
        {
            var fanSetting = new byte[] { index };
            DevicePathToken token;
            switch (mode)
            {
                // Default shares the Quiet curve. The preset tables are looked up by the device
                // PID, so the PID must have an entry in each table this switch reads.
                case ConfigurableFanMode.FanModeDefault:
                case ConfigurableFanMode.FanModeQuiet:
                    token = TokenParser.CreateToken(AsetekCoolerProCommandType.SetPwmFansMode);
                    fanSetting = fanSetting
                        .Concat(AsetekCoolerProPoints.Quiet[pid].Temp)
                        .Concat(AsetekCoolerProPoints.Quiet[pid].Fan.Select(item => (byte)item))
                        .ToArray();
                    break;
                case ConfigurableFanMode.FanModeBalanced:
                    token = TokenParser.CreateToken(AsetekCoolerProCommandType.SetPwmFansMode);
                    fanSetting = fanSetting
                        .Concat(AsetekCoolerProPoints.Balanced[pid].Temp)
                        .Concat(AsetekCoolerProPoints.Balanced[pid].Fan.Select(item => (byte)item))
                        .ToArray();
                    break;
                case ConfigurableFanMode.FanModeCustom:
                    token = TokenParser.CreateToken(AsetekCoolerProCommandType.SetPwmFansMode);
                    // Custom values are cast from double to byte, which drops the fraction:
                    // temperatures {30.5, 40} and percentages {50, 100} at index 1 give {1, 30,
                    // 40, 50, 100}. The two arrays are not checked for equal length.
                    fanSetting = fanSetting
                        .Concat(temperatures.Select(item => (byte)item))
                        .Concat(percentages.Select(item => (byte)item))
                        .ToArray();
                    break;
                case ConfigurableFanMode.FanModePerformance:
                    token = TokenParser.CreateToken(AsetekCoolerProCommandType.SetPwmFansMode);
                    fanSetting = fanSetting
                        .Concat(AsetekCoolerProPoints.Performance[pid].Temp)
                        .Concat(AsetekCoolerProPoints.Performance[pid].Fan.Select(item => (byte)item))
                        .ToArray();
                    break;
                case ConfigurableFanMode.FanModeFixedRpm:
                    token = TokenParser.CreateToken(AsetekCoolerProCommandType.SetFixedRpmFans);
                    // The speed is cut to 16 bits and added as two bytes in the platform's byte
                    // order. For example, 1200 becomes 0xB0, 0x04 on a little-endian machine.
                    fanSetting = fanSetting
                        .Concat(BitConverter.GetBytes((UInt16)speed))
                        .ToArray();
                    break;
                case ConfigurableFanMode.FanModeFixed:
                    token = TokenParser.CreateToken(AsetekCoolerProCommandType.SetFixedPercentFans);
                    // Replaces the payload outright rather than appending to it; values above 255
                    // wrap when cast to byte.
                    fanSetting = new byte[]{index, (byte)percentage};
                    break;
                case ConfigurableFanMode.FanModeMax:
                    token = TokenParser.CreateToken(AsetekCoolerProCommandType.SetFixedPercentFans);
                    // Max is sent as a fixed-percent command at 100.
                    fanSetting = new byte[] { index, 100 };
                    break;
                case ConfigurableFanMode.FanModeZeroRpm:
                    token = TokenParser.CreateToken(AsetekCoolerProCommandType.SetFanZeroRpmSetting);
                    fanSetting = new byte[] { index, (byte)zeroRpmTemp };
                    break;
                // Any other mode turns the fans off, and the payload is only the index byte.
                default:
                    token = TokenParser.CreateToken(AsetekCoolerProCommandType.SetFansOff);
                    break;
            }
            return new DeviceCommunicationData(parent, token, fanSetting);
        }
        /// <summary>
        /// Missing custom settings become empty arrays, so non-custom modes never read null. A
        /// custom mode without settings sends only the index byte.
        /// </summary>
        public static DeviceCommunicationData CreateFanCommunicationDataFromSettings(
            ConfigurableFanSetting settings, byte index)
        {
            var temp = settings.CustomModeSettings != null
                ? settings.CustomModeSettings.Temperature
                : new double[0];
            var percentage = settings.CustomModeSettings != null
                ? settings.CustomModeSettings.Percentage
                : new double[0];
            // The PID that selects the preset curves comes from the same parent device the message
            // is sent to.
            return CreateFanCommunicationDataFromSettings(settings.Sensor.ParentDevice, index, settings.Sensor.ParentDevice.DeviceTypeInfo.Pid, settings.FanMode, temp, percentage, settings.Speed,settings.Percentage, settings.ZeroRpmTemp);
        }
        public static DeviceCommunicationData CreatePumpCommunicationDataFromSettings(
            ConfigurableFanSetting settings)
        {
            // Only Quiet, Balanced and Performance map to a pump mode. Every other fan mode,
            // Default included, keeps the Quiet value set above.
            var mode = settings.FanMode;
            var pumpMode = AsetekCoolerProPumpMode.Quiet;
            switch (mode)
            {
                case ConfigurableFanMode.FanModeQuiet:
                    pumpMode = AsetekCoolerProPumpMode.Quiet;
                    break;
                case ConfigurableFanMode.FanModeBalanced:
                    pumpMode = AsetekCoolerProPumpMode.Balanced;
                    break;
                case ConfigurableFanMode.FanModePerformance:
                    pumpMode = AsetekCoolerProPumpMode.Performance;
                    break;
            }
            return new DeviceCommunicationData(
                settings.Sensor.ParentDevice,
                TokenParser.CreateToken(AsetekCoolerProCommandType.PumpModeSettings),
                new byte[] { (byte)pumpMode });
        }
        public static IEnumerable<DeviceCommunicationData> CreateLedCommunicationDataFromSettings(
            AsetekProLedColorSensorSettings settings)
        {
            // Only the first NumberOfColors entries of the palette are used. Temperature mode
            // ignores them and sends its own color list.
            var colors = settings.Colors.Take((int)settings.NumberOfColors).ToList();
            var mode = settings.Mode;
            if (mode == AsetekProLedMode.Temperature)
            {
                colors = settings.TempModeColors.ToList();
            }
            return CreateLedCommunicationDataFromSettings(settings.Sensor.ParentDevice, mode, colors, settings.SpeedMode, settings.TempModeTemperatures);
        }
        /// <summary>
        /// Runs lazily as an iterator: no message is built until the result is enumerated, and each
        /// enumeration builds new ones. Most modes yield effect colors, then speed, then an apply
        /// command, in that order; Temperature yields two messages and an unlisted mode yields
        /// none.
        /// </summary>
        public static IEnumerable<DeviceCommunicationData> CreateLedCommunicationDataFromSettings(
            DeviceInstance parent, AsetekProLedMode mode, List<RgbColor> colors, AsetekCoolerProSpeedMode speed, List<float> temperatures)
        {
            switch (mode)
            {
                // Static falls through to ColorShift. A single static color still goes through
                // GetColorShift, which repeats it so the device gets two entries.
                case AsetekProLedMode.Static:
                case AsetekProLedMode.ColorShift:
                    yield return
                        new DeviceCommunicationData(
                            parent,
                            TokenParser.CreateToken(AsetekCoolerProCommandType.SetLedEffect),
                            GetColorShift(colors));
                    yield return
                        new DeviceCommunicationData(
                            parent,
                            TokenParser.CreateToken(AsetekCoolerProCommandType.SetColorAlteringSpeed),
                            new[] {GetColorShiftSpeed(speed)});
                    // BitConverter.GetBytes(true) is one byte with value 1, used as the apply
                    // flag.
                    yield return new DeviceCommunicationData(
                            parent,
                            TokenParser.CreateToken(AsetekCoolerProCommandType.ApplyColorPaletteSlots),
                            BitConverter.GetBytes(true));
                    break;
                case AsetekProLedMode.Rainbow:
                    // Since rainbow mode does not allow custom colors
                    // I'm constructing colors to always show the same pattern.
                    yield return
                        new DeviceCommunicationData(
                            parent,
                            TokenParser.CreateToken(AsetekCoolerProCommandType.SetLedEffect),
                            GetColorShift(AsetekProLedColorSensorSettings.RainbowColors));
                    yield return
                        new DeviceCommunicationData(
                            parent,
                            TokenParser.CreateToken(AsetekCoolerProCommandType.SetColorAlteringSpeed),
                            new[] {GetRainbowSpeed(speed)});
                    yield return new DeviceCommunicationData(
                            parent,
                            TokenParser.CreateToken(AsetekCoolerProCommandType.ApplyColorPaletteSlots),
                            BitConverter.GetBytes(true));
                    break;
                case AsetekProLedMode.ColorPulse:
                    // Pulse and blink send the same color payload as color shift; only the speed
                    // table and the final apply command differ.
                    yield return new DeviceCommunicationData(
                            parent,
                            TokenParser.CreateToken(AsetekCoolerProCommandType.SetLedEffect),
                            GetColorShift(colors));
                    yield return
                        new DeviceCommunicationData(
                            parent,
                            TokenParser.CreateToken(AsetekCoolerProCommandType.SetColorAlteringSpeed),
                            new[] {GetColorPulseSpeed(speed)});
                    yield return new DeviceCommunicationData(
                            parent,
                            TokenParser.CreateToken(AsetekCoolerProCommandType.ApplyPulseColors),
                            BitConverter.GetBytes(true));
                    break;
                case AsetekProLedMode.Blink:
                    yield return new DeviceCommunicationData(
                            parent,
                            TokenParser.CreateToken(AsetekCoolerProCommandType.SetLedEffect),
                            GetColorShift(colors));
                    yield return
                        new DeviceCommunicationData(
                            parent,
                            TokenParser.CreateToken(AsetekCoolerProCommandType.SetColorAlteringSpeed),
                            new[] { GetColorBlinkSpeed(speed) });
                    yield return new DeviceCommunicationData(
                            parent,
                            TokenParser.CreateToken(AsetekCoolerProCommandType.ApplyVisibleColors),
                            BitConverter.GetBytes(true));
                    break;
                case AsetekProLedMode.Temperature:
                    // All temperatures come first, as four bytes each from the float, then every
                    // color's bytes. Three temperatures and three colors give 12 temperature bytes
                    // followed by the color data.
                    yield return new DeviceCommunicationData(
                        parent,
                        TokenParser.CreateToken(AsetekCoolerProCommandType.SetTemperatureColors),
                        temperatures.SelectMany(item => BitConverter.GetBytes(item)).Concat(
                            colors.SelectMany(item => item.ToByteArray())).ToArray());
                    yield return
                        new DeviceCommunicationData(
                            parent,
                            TokenParser.CreateToken(AsetekCoolerProCommandType.ApplyTemperatureColors),
                            BitConverter.GetBytes(true));
                    break;
            }
        }

        /// <summary>
        /// Sends the store command with an empty payload. It is a separate message, so it only
        /// takes effect when the caller sends it, for example after the configuration messages.
        /// </summary>
        public static DeviceCommunicationData CreateStoreSettingsData(DeviceInstance device)
        {
            return new DeviceCommunicationData(
                device,
                TokenParser.CreateToken(AsetekCoolerProCommandType.StoreSettings),
                new byte[0]);
        }

        /// <summary>
        /// The firmware path goes into the payload through ByteDataSerializer instead of being sent
        /// as a raw string.
        /// </summary>
        public static DeviceCommunicationData CreateFirmwareUpdateCommunicationData(DeviceInstance device, string path)
        {
            return new DeviceCommunicationData(
                device, TokenParser.CreateToken(AsetekCoolerProCommandType.UpdateFirmware),
                ByteDataSerializer.ConvertToBytes(path));
        }

        /// <summary>
        /// The payload is a count byte followed by each color's bytes. With three colors the count
        /// is 3. With one color the count is 2 and the color is written twice, so the device always
        /// gets at least two entries.
        /// </summary>
        private static Byte[] GetColorShift(List<RgbColor> colors)
        {
            // An empty list skips this branch and fails on colors[0], so callers must supply at
            // least one color.
            if (colors.Count > 1)
            {
                Byte[] num = { (Byte)colors.Count };

                return num.Concat(colors.SelectMany(item => item.ToByteArray())).ToArray();
            }
            else
            {
                Byte[] def = { 0x02 };
                return def
                    .Concat(colors[0].ToByteArray())
                    .Concat(colors[0].ToByteArray())
                    .ToArray();
            }
        }
        /// <summary>
        /// Unknown speed values fall through to the Fast value, and the same holds for the other
        /// speed tables below. Each effect has its own table, so the same setting sends different
        /// bytes per effect.
        /// </summary>
        private static Byte GetColorPulseSpeed(AsetekCoolerProSpeedMode speedMode)
        {
            switch (speedMode)
            {
                case AsetekCoolerProSpeedMode.Slow:
                    return 30;
                case AsetekCoolerProSpeedMode.Medium:
                    return 55;
                case AsetekCoolerProSpeedMode.Fast:
                default:
                    return 80;
            }
        }
        /// <summary>
        /// Used for both Static and ColorShift; Medium sends 40.
        /// </summary>
        private static Byte GetColorShiftSpeed(AsetekCoolerProSpeedMode speedMode)
        {
            switch (speedMode)
            {
                case AsetekCoolerProSpeedMode.Slow:
                    return 15;
                case AsetekCoolerProSpeedMode.Medium:
                    return 40;
                case AsetekCoolerProSpeedMode.Fast:
                default:
                    return 70;
            }
        }
        /// <summary>
        /// Used only by Rainbow; Slow, Medium and Fast are 12, 24 and 48, each double the one
        /// before.
        /// </summary>
        private static Byte GetRainbowSpeed(AsetekCoolerProSpeedMode speedMode)
        {
            switch (speedMode)
            {
                case AsetekCoolerProSpeedMode.Slow:
                    return 12;
                case AsetekCoolerProSpeedMode.Medium:
                    return 24;
                case AsetekCoolerProSpeedMode.Fast:
                default:
                    return 48;
            }
        }
        /// <summary>
        /// Used only by Blink; its values are the smallest of the four tables.
        /// </summary>
        private static Byte GetColorBlinkSpeed(AsetekCoolerProSpeedMode speedMode)
        {
            switch (speedMode)
            {
                case AsetekCoolerProSpeedMode.Slow:
                    return 5;
                case AsetekCoolerProSpeedMode.Medium:
                    return 10;
                case AsetekCoolerProSpeedMode.Fast:
                default:
                    return 15;
            }
        }
    }
}
