/*
 * Holds one Coolit fan's settings as mapped to JSON, validates them per mode, and gives the
 * FanModeMax override used on alert. Fixed PWM takes a 0–100 percent, fixed RPM a 500–4000 speed,
 * and Custom exactly five speed points of 500–4000 with five temperatures of 0–100. Preset modes
 * always pass. External sensor readings come from the shared ExternalTemperatureService resolved
 * through GlobalLocator, and are converted to bytes.
 */
using System.Collections.Generic;
using System.Linq;
using CyvaVan.DeviceCache.Items.Devices;
using CyvaVan.DeviceCache.Items.Settings.Fan.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.Settings.Fan
{
    [System.Serializable]
    public class CoolitFanSettings : BaseFanSettings, ITemperatureBasedSettings
    {
        [JsonProperty("mode")]
        [JsonConverter(typeof(StringEnumConverter))]
        public CoolitFanMode Mode { get; set; }

        [JsonProperty("points-rpms")]
        public List<int> PointsRpms { get; set; }

        [JsonProperty("points-temperatures")]
        public List<int> PointsTemperatures { get; set; }

        [JsonProperty("percents")]
        public int Percents { get; set; }

        [JsonProperty("rpm")]
        public int Rpm { get; set; }

        [JsonProperty("external-temp")]
        public string ExternalTemperatureSensor { get; set; }

        public CoolitFanSettings()
        {
            PointsRpms = new List<int>();
            PointsTemperatures = new List<int>();
        }

        public override bool FillDefault()
        {
            Mode = CoolitFanMode.Balanced;
            return true;
        }
        public override bool Verify()
        {
            switch (Mode)
            {
                case CoolitFanMode.Default:
                case CoolitFanMode.Quiet:
                case CoolitFanMode.Balanced:
                case CoolitFanMode.Performance:
                case CoolitFanMode.FanModeMax:
                    return true;
                case CoolitFanMode.FixedPwm:
                    return Percents >= 0 && Percents <= 100;
                case CoolitFanMode.FixedRpm:
                    // Bounds are inclusive: 500 and 4000 pass, while 499 and 4001 fail. Percents
                    // is not looked at in this mode.
                    return Rpm >= 500 && Rpm <= 4000;
                case CoolitFanMode.Custom:
                    // Five pairs are required here, against six in AsetekFanSettings and
                    // ProDeviceFanSettings. A curve of 800, 1200, 1600, 2000 and 2500 rpm over
                    // temperatures of 30, 40, 50, 60 and 70 passes.
                    return PointsRpms.Count == 5 && PointsTemperatures.Count == 5 && PointsRpms.All(p => p >= 500 && p <= 4000) && PointsTemperatures.All(p => p >= 0 && p <= 100);
                default:
                    return false;
            }
        }

        internal override BaseSettings GetAlertSettings()
        {
            return new CoolitFanSettings()
            {
                Mode = CoolitFanMode.FanModeMax
            };
        }

        public bool HasExternalTemperatureSensor()
        {
            return !string.IsNullOrWhiteSpace(ExternalTemperatureSensor);
        }

        public byte[] GetExternalTemperatureBytes(BaseDevice parentDevice)
        {
            var result = GlobalLocator.ExternalTemperatureService.GetExternalTemperature(parentDevice, ExternalTemperatureSensor);
            return result.ConvertToBytes();
        }
    }
}
