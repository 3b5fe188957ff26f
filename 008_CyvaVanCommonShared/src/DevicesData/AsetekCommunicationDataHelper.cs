/*
 * Builds the command packets sent to an Asetek liquid cooler from user settings. Each method
 * serializes a settings value into a byte payload and pairs it with a path token from the shared
 * Asetek token parser, which names the controller that should receive it. The initial-settings and
 * LED methods send the same serialized settings and differ only in that token.
 */
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.Shared.DataSerialization.AsetekCooler;
using CyvaVan.Common.Shared.Settings;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DataSerialization;

namespace CyvaVan.Common.Shared.DevicesData
{
    public static class AsetekCommunicationDataHelper
    {
        /// <summary>
        /// Shared parser that turns an Asetek controller type into the path token stored on every
        /// packet built here.
        /// </summary>
        private static readonly AsetekCoolerPathTokenParser TokenParser = AsetekCoolerPathTokenParser.Instance;

        #region Methods

        public static DeviceCommunicationData CreateInitialCommunicationDataFromSettings(LiquidCoolerSettings settings)
        {
            var value = settings.ToBytes();
            // The device comes from the sensor's parent, so settings.Sensor must be set before
            // calling.
            return new DeviceCommunicationData(settings.Sensor.ParentDevice, TokenParser.CreateToken(AsetekCoolerControllerType.InitialSettings), value);
        }

        public static DeviceCommunicationData CreateLedCommunicationDataFromSettings(LiquidCoolerSettings settings)
        {
            var data = settings.ToBytes();
            return new DeviceCommunicationData(settings.Sensor.ParentDevice, TokenParser.CreateToken(AsetekCoolerControllerType.Led), data);
        }

        public static DeviceCommunicationData CreatePumpCommunicationDataFromSettings(ConfigurableFanSetting settings)
        {
            var pumpMode = ConfigurableFanModeHelper.ConvertToAsetekCoolerPumpMode(settings.FanMode);
            var value = pumpMode.ConvertToBytes();
            return new DeviceCommunicationData(settings.Sensor.ParentDevice, TokenParser.CreateToken(AsetekCoolerControllerType.PumpMode), value);
        }

        public static DeviceCommunicationData CreateFanCommunicationDataFromSettings(ConfigurableFanSetting settings)
        {
            var fanMode = ConfigurableFanModeHelper.ConvertToAsetekCoolerFanMode(settings.FanMode);
            var value = fanMode.ConvertToBytes();
            // Payload starts with the mode bytes, and only Custom and Fixed add more after them.
            // For example, a Fixed mode at 50 percent becomes the mode bytes followed by the
            // serialized 50.
            if (fanMode == AsetekCoolerFanMode.Custom)
            {
                var setPoints = settings.CustomModeSettings.ToSetPoints();
                // Custom appends all temperature set points, then one byte per fan set point.
                value = value.Concat(setPoints.Temp).Concat(setPoints.Fan.Select(p => (byte)p)).ToArray();
            }
            if (fanMode == AsetekCoolerFanMode.Fixed)
            {
                // For Fixed, the percentage bytes follow the mode bytes.
                value = value.Concat(settings.Percentage.ConvertToBytes()).ToArray();
            }
            return new DeviceCommunicationData(settings.Sensor.ParentDevice, TokenParser.CreateToken(AsetekCoolerControllerType.FanMode), value.ToArray());
        }

        /// <summary>
        /// Create SetFanMode Communication Data.
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="speed">Parameter is Deprecating, will remove in future</param>
        /// <param name="fanMode">Parameter is Deprecating, will remove in future</param>
        /// <returns>communication data</returns>
        public static DeviceCommunicationData CreateSetFanModeData(DeviceInstance instance, int speed, AsetekCoolerFanMode fanMode)
        {
			// Only speed is sent, as a single byte, under the FanRpm token.
			byte[] value = { (byte)speed };

            return new DeviceCommunicationData(instance,
                TokenParser.CreateToken(AsetekCoolerControllerType.FanRpm), value);
        }

        public static DeviceCommunicationData CreateStoreSettingsData(DeviceInstance instance)
        {
            // Empty payload: the StoreSettings token alone carries the command.
            var value = new byte[0];
            return new DeviceCommunicationData(instance, TokenParser.CreateToken(AsetekCoolerControllerType.StoreSettings), value);
        }

        #endregion
    }
}
