/*
 * Builds DeviceCommunicationData requests for a cooler's fan, pump, safety table and firmware
 * commands. Each request pairs a device with a path token, made by the shared token parser from a
 * PlatinumDeviceCommandType, and a byte payload. Fan settings pass through the settings overload
 * into the explicit-argument overload, which chooses the token and the payload layout from the fan
 * mode. The preset curve modes read temperature and fan points from PlatinumCoolerPoints, keyed by
 * the device pid. The pump method maps only the three preset modes to a one-byte pump mode.
 */
namespace CyvaVan.Common.Shared.DevicesData
{
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
    using CyvaVan.Common.Shared.DataSerialization;
    using CyvaVan.Common.Shared.DataSerialization.PlatinumDevices;
    using CyvaVan.Common.Shared.Settings;
    using System;
    using System.Linq;

    public static class PlatinumCoolerCommunicationDataHelper
    {
        private static readonly PlatinumDevicePathTokenParser TokenParser = PlatinumDevicePathTokenParser.Instance;

        /// <summary>
        /// Sends a fixed four-byte table with the FanSafetyTable command. These bytes are built in
        /// here and do not come from any settings.
        /// </summary>
        public static DeviceCommunicationData CreateFanSafetyProfileCommunicationData(DeviceInstance device)
        {
            var customSafetySettings = new byte[] { 65, 55, 50, 45 };
            return new DeviceCommunicationData(
                        device,
                        TokenParser.CreateToken(PlatinumDeviceCommandType.FanSafetyTable),
                        customSafetySettings);
        }

        public static DeviceCommunicationData CreateFanCommunicationDataFromSettings(
            DeviceInstance parent,
            byte index,
            string pid,
            ConfigurableFanMode mode,
            double[] temperatures,
            double[] percentages,
            int speed,
            int percentage,
            int zeroRpmTemp,
            bool useExternalTemperature)
        {
            // Every mode starts from the fan index. Curve modes rebuild the payload as {index,
            // external-temperature flag} followed by all temperature bytes and then all fan bytes.
            var data = new byte[] { index };
            DevicePathToken token;

            switch (mode)
            {
                case ConfigurableFanMode.FanModeDefault:
                    token = TokenParser.CreateToken(PlatinumDeviceCommandType.FanChange);
                    data = new byte[] { index, Convert.ToByte(useExternalTemperature) };
                    // Temp points are appended unchanged, and Fan points are cast to byte before
                    // they follow. With index 0, external temperature on, and two points each, the
                    // layout is {0, 1, t1, t2, f1, f2}.
                    data = data.Concat(PlatinumCoolerPoints.Default[pid].Temp.Concat(PlatinumCoolerPoints.Default[pid].Fan.Select(item => (byte)item))).ToArray();
                    break;
                case ConfigurableFanMode.FanModeQuiet:
                    token = TokenParser.CreateToken(PlatinumDeviceCommandType.FanChange);
                    data = new byte[] { index, Convert.ToByte(useExternalTemperature) };
                    data = data.Concat(PlatinumCoolerPoints.Quiet[pid].Temp.Concat(PlatinumCoolerPoints.Quiet[pid].Fan.Select(item => (byte)item))).ToArray();
                    break;
                case ConfigurableFanMode.FanModeBalanced:
                    token = TokenParser.CreateToken(PlatinumDeviceCommandType.FanChange);
                    data = new byte[] { index, Convert.ToByte(useExternalTemperature) };
                    data = data.Concat(PlatinumCoolerPoints.Balanced[pid].Temp.Concat(PlatinumCoolerPoints.Balanced[pid].Fan.Select(item => (byte)item))).ToArray();
                    break;
                case ConfigurableFanMode.FanModeCustom:
                    token = TokenParser.CreateToken(PlatinumDeviceCommandType.FanChange);
                    data = new byte[] { index, Convert.ToByte(useExternalTemperature) };
                    // Custom curves come from double arrays. Each value is cast to byte, which
                    // drops any fraction for in-range values, so 32.7 becomes 32. Empty arrays
                    // leave only the two-byte header.
                    data = data.Concat(temperatures.Select(item => (byte)item).Concat(percentages.Select(item => (byte)item))).ToArray();
                    break;
                case ConfigurableFanMode.FanModePerformance:
                    token = TokenParser.CreateToken(PlatinumDeviceCommandType.FanChange);
                    data = new byte[] { index, Convert.ToByte(useExternalTemperature) };
                    data = data.Concat(PlatinumCoolerPoints.Performance[pid].Temp.Concat(PlatinumCoolerPoints.Performance[pid].Fan.Select(item => (byte)item))).ToArray();
                    break;
                case ConfigurableFanMode.FanModeFixedRpm:
                    token = TokenParser.CreateToken(PlatinumDeviceCommandType.FanFixedRpm);
                    // Fixed RPM has no external-temperature flag. The speed becomes a ushort and
                    // BitConverter writes its bytes in platform byte order. On little-endian
                    // hardware, 1200 (0x04B0) gives {index, 0xB0, 0x04}.
                    data = data.Concat(BitConverter.GetBytes((ushort)speed)).ToArray();
                    break;
                case ConfigurableFanMode.FanModeFixed:
                    token = TokenParser.CreateToken(PlatinumDeviceCommandType.FanFixed);
                    // Fixed percentage sends two bytes: {index, percentage}.
                    data = new byte[] { index, (byte)percentage };
                    break;
                case ConfigurableFanMode.FanModeMax:
                    token = TokenParser.CreateToken(PlatinumDeviceCommandType.FanMax);
                    // Max sends only the index.
                    break;
                case ConfigurableFanMode.FanModeZeroRpm:
                    token = TokenParser.CreateToken(PlatinumDeviceCommandType.FanZeroRpm);
                    // Zero RPM sends the index followed by a constant zero byte.
                    data = new byte[] { index, 0x00 };
                    break;
                default:
                    // Any mode without a case falls back to the FanSafety command with an
                    // index-only payload.
                    token = TokenParser.CreateToken(PlatinumDeviceCommandType.FanSafety);
                    break;
            }

            return new DeviceCommunicationData(parent, token, data);
        }

        public static DeviceCommunicationData CreateFanCommunicationDataFromSettings(ConfigurableFanSetting settings, byte index, bool useExternalTemperature)
        {
            // When CustomModeSettings is null, empty arrays are used instead. This avoids a null
            // dereference if the mode is Custom, and that mode then sends only the header.
            var temperatures = settings.CustomModeSettings == null ? new double[0] : settings.CustomModeSettings.Temperature;
            var percentages = settings.CustomModeSettings == null ? new double[0] : settings.CustomModeSettings.Percentage;

            // Parent device and pid come from settings.Sensor.ParentDevice, so the sensor and its
            // parent must be non-null.
            return CreateFanCommunicationDataFromSettings(
                settings.Sensor.ParentDevice,
                index,
                settings.Sensor.ParentDevice.DeviceTypeInfo.Pid,
                settings.FanMode,
                temperatures,
                percentages,
                settings.Speed,
                settings.Percentage,
                settings.ZeroRpmTemp,
                useExternalTemperature);
        }

        public static DeviceCommunicationData CreatePumpCommunicationDataFromSettings(ConfigurableFanSetting settings)
        {
            // Starts at the enum's zero value. Any fan mode other than Quiet, Balanced or
            // Performance keeps it and is sent as byte 0.
            PlatinumDevicePumpMode mode = 0;
            switch (settings.FanMode)
            {
                case ConfigurableFanMode.FanModeQuiet:
                    mode = PlatinumDevicePumpMode.Quiet;
                    break;
                case ConfigurableFanMode.FanModeBalanced:
                    mode = PlatinumDevicePumpMode.Balanced;
                    break;
                case ConfigurableFanMode.FanModePerformance:
                    mode = PlatinumDevicePumpMode.Performance;
                    break;
            }

            // The pump payload is always a single byte holding the numeric pump mode.
            return new DeviceCommunicationData(
                settings.Sensor.ParentDevice,
                TokenParser.CreateToken(PlatinumDeviceCommandType.PumpChange),
                new[] { (byte)mode });
        }

        public static DeviceCommunicationData CreateSingleCommandData(DeviceInstance device, PlatinumDeviceCommandType command)
        {
            // Passes an empty payload, so the command travels with the token alone.
            return CreateSingleCommandData(device, command, new byte[] { });
        }

        public static DeviceCommunicationData CreateSingleCommandData(
            DeviceInstance device,
            PlatinumDeviceCommandType command,
            byte[] data)
        {
            return new DeviceCommunicationData(
                device,
                TokenParser.CreateToken(command),
                data);
        }

        public static DeviceCommunicationData CreateFirmwareUpdateCommunicationData(DeviceInstance device, string path)
        {
            // The path string goes through ByteDataSerializer, and the token is the same
            // firmware-data command used by the Cujo helper.
            return new DeviceCommunicationData(
                device,
                TokenParser.CreateToken(PlatinumDeviceCommandType.PlatinumFirmwaresData),
                ByteDataSerializer.ConvertToBytes<string>(path));
        }
    }
}
