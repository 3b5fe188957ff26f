/*
 * Builds CoolIT fan and LED command packets for one sensor address from user settings. The fan
 * method picks both the token and the payload layout from the converted fan mode. Fixed RPM, fixed
 * PWM and max send a bare value; every other mode sends a full mode command.
 */
using System;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Coolit;
using CyvaVan.Common.Shared.DataSerialization.Coolit;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.DataSerialization;

namespace CyvaVan.Common.Shared.DevicesData
{
    public static class CoolitCommunicationDataHelper
    {
        private static readonly CoolitPathTokenParser TokenParser = CoolitPathTokenParser.Instance;

        #region Methods

        public static DeviceCommunicationData CreateFanCommunicationDataFromSettings(CoolitSensorAddress sensorAddress, ConfigurableFanSetting settings)
        {
            var device = settings.Sensor.ParentDevice;            
            var fanMode = ConfigurableFanModeHelper.ConvertToCoolitFanMode(settings.FanMode);            

            // Fixed RPM sends only the serialized speed to the FanRPM controller.
            if (fanMode == CoolitFanMode.FixedRPM)
            {
                var speedbytes = settings.Speed.ConvertToBytes();
				return new DeviceCommunicationData(device, TokenParser.CreateToken(sensorAddress, CoolitControllerType.FanRPM), speedbytes);
            }            
            else if (fanMode == CoolitFanMode.FixedPWM)
            {
                // The percentage is narrowed to one byte and sent as the whole FanPWM payload.
                var percentage = (byte)settings.Percentage;
                return new DeviceCommunicationData(device, TokenParser.CreateToken(sensorAddress, CoolitControllerType.FanPWM), new[] { percentage });
            }                        
            else if (fanMode == CoolitFanMode.FanModeMax)
            {
                //Turn FW fan to max
                var TurnOnFw120 = TokenParser.CreateToken(sensorAddress, CoolitControllerType.FanPWM);
                // Max is not a mode command: it sets FanPWM to 100.
                return new DeviceCommunicationData(device, TurnOnFw120, new byte[] { 100 });
            }

            // Reached only by modes other than FixedRPM, FixedPWM and FanModeMax.
            var commandBytes = fanMode.ConvertToBytes().AsEnumerable();

            if (fanMode == CoolitFanMode.Custom)
            {
                var setPoints = settings.CustomModeSettings.ToSetPoints();
                // Custom appends all temperature set points, then each fan set point as two bytes
                // from a short, using the machine's byte order through BitConverter.
                commandBytes = commandBytes.Concat(setPoints.Temp).Concat(setPoints.Fan.SelectMany(p => BitConverter.GetBytes((short)p)));
            }

            byte[] noPercentageValue = new byte[1];     //Because we don't have fix Percentage value for this mode.
			// The leading zero byte fills the percentage slot. A custom curve therefore becomes 0,
			// mode bytes, temperatures, fan values.
			var command = noPercentageValue.Concat( commandBytes);
			return new DeviceCommunicationData(device, TokenParser.CreateToken(sensorAddress, CoolitControllerType.FanMode), command.ToArray());
		}

        public static DeviceCommunicationData CreateLedCommunicationDataFromSettings(CoolitSensorAddress sensorAddress, CoolitLedSettings settings)
        {
            var device = settings.Sensor.ParentDevice;
            const byte noPercentageValue = 0;   //Because we don't have fix Percentage value for this mode.
            // LED payload uses the same layout as the fan mode command: one zero percentage byte,
            // then the serialized LED settings.
            var command = new[] { noPercentageValue }.Concat(settings.ToBytes());
            return new DeviceCommunicationData(device, TokenParser.CreateToken(sensorAddress, CoolitControllerType.LedMode), command.ToArray());
        }

        #endregion
    }
}
