/*
 * Builds DeviceCommunicationData requests for a cooler. Each one pairs a device with a path token,
 * made by the shared token parser from a PlatinumDeviceCommandType, and a byte payload. The
 * settings overload takes the parent device, pid, mode and percentage from a
 * ConfigurableFanSetting and passes them to the explicit-argument overload, which chooses the
 * token and payload from the fan mode. The single-command and firmware methods wrap any command,
 * or the firmware-data command, without looking at fan settings. The only shared state is the
 * read-only parser singleton.
 */
namespace CyvaVan.Common.Shared.DevicesData
{
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
    using CyvaVan.Common.Shared.DataSerialization;
    using CyvaVan.Common.Shared.DataSerialization.PlatinumDevices;
    using CyvaVan.Common.Shared.Settings;
    public static class CujoCoolerCommunicationDataHelper
    {
        private static readonly PlatinumDevicePathTokenParser TokenParser =
            PlatinumDevicePathTokenParser.Instance;

        public static DeviceCommunicationData CreateFanCommunicationDataFromSettings(
            DeviceInstance parent,
            byte index,
            string pid,
            ConfigurableFanMode mode,
            int percentage)
        {
            // By default the payload is just the fan index. Only Fixed mode replaces it, adding
            // the percentage as a second byte: index 2 with percentage 60 gives {2, 60}.
            var data = new byte[] { index };
            DevicePathToken token;

            switch (mode)
            {
                case ConfigurableFanMode.FanModeFixed:
                    token = TokenParser.CreateToken(PlatinumDeviceCommandType.FanFixed);
                    data = new byte[] { index, (byte)percentage };
                    break;
                case ConfigurableFanMode.FanModeMax:
                    token = TokenParser.CreateToken(PlatinumDeviceCommandType.FanMax);
                    break;
                // Every mode other than Fixed and Max, including any mode added to the enum later,
                // falls back to the CujoFanSafety command with an index-only payload.
                default:
                    token = TokenParser.CreateToken(PlatinumDeviceCommandType.CujoFanSafety);
                    break;
            }

            return new DeviceCommunicationData(parent, token, data);
        }

        public static DeviceCommunicationData CreateFanCommunicationDataFromSettings(ConfigurableFanSetting settings, byte index)
        {
            // settings.Sensor and its ParentDevice are dereferenced here, so both must be non-null
            // or a NullReferenceException is thrown.
            return CreateFanCommunicationDataFromSettings(
                settings.Sensor.ParentDevice,
                index,
                settings.Sensor.ParentDevice.DeviceTypeInfo.Pid,
                settings.FanMode,
                settings.Percentage);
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
            // The path string goes through ByteDataSerializer, so that serializer decides its byte
            // encoding.
            return new DeviceCommunicationData(
                device,
                TokenParser.CreateToken(PlatinumDeviceCommandType.PlatinumFirmwaresData),
                ByteDataSerializer.ConvertToBytes<string>(path));
        }
    }
}
