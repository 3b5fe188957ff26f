/*
 * Holds the fan settings typed by BarbudaFanMode as mapped to JSON, and checks them per mode, with
 * zero allowed as a separate value beside each range. Fixed PWM takes 0 or 10–100 percent, fixed
 * RPM takes 0 or 300–5000, and Custom takes six speed points of that kind plus six temperatures of
 * 0–100. FillDefault sets Balanced and the alert override sets Max. External readings come through
 * the service that GlobalLocator resolves.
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
    public class ProDeviceFanSettings : BaseFanSettings, ITemperatureBasedSettings
    {
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("mode")]
        public BarbudaFanMode Mode { get; set; }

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

        public ProDeviceFanSettings()
        {
            PointsRpms = new List<int>();
            PointsTemperatures = new List<int>();
        }

        public override bool FillDefault()
        {
            Mode = BarbudaFanMode.Balanced;
            return true;
        }
        public override bool Verify()
        {
            switch (Mode)
            {
                case BarbudaFanMode.Default:
                case BarbudaFanMode.Quiet:
                case BarbudaFanMode.Balanced:
                case BarbudaFanMode.Performance:
                case BarbudaFanMode.Max:
                    return true;
                case BarbudaFanMode.FixedPwm:
                    // Zero is accepted on its own while 1–9 fail: Percents 0 passes, 5 fails and
                    // 10 passes.
                    return Percents == 0 || ((Percents >= 10 && Percents <= 100));
                case BarbudaFanMode.FixedRpm:
                    return Rpm == 0 || (Rpm >= 300 && Rpm <= 5000);
                case BarbudaFanMode.Custom:
                    // Each speed point is checked alone, so a curve of 0, 0, 300, 1000, 2000 and
                    // 5000 passes, while a 200 anywhere fails. Temperatures get no zero exception
                    // beyond the plain 0–100 range.
                    return PointsRpms.Count == 6 && PointsTemperatures.Count == 6 && PointsRpms.All(p => p == 0 || (p >= 300 && p <= 5000)) && PointsTemperatures.All(p => p >= 0 && p <= 100);
                default:
                    return false;
            }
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

        internal override BaseSettings GetAlertSettings()
        {
            return new ProDeviceFanSettings()
            {
                Mode = BarbudaFanMode.Max
            };
        }
    }
}
