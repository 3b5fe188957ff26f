/*
 * Holds one Asetek fan's settings as mapped to JSON, checks them against the rules of the chosen
 * mode, and supplies the override used on alert. Verify accepts the preset modes as they are, a
 * 0–100 percent in Fixed mode, and six percent and six temperature points in Custom mode, while
 * FillDefault sets Balanced. When a sensor name is set, the reading is fetched through the
 * ExternalTemperatureService singleton that GlobalLocator resolves from its kernel, and then
 * turned into bytes.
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
    public class AsetekFanSettings : BaseFanSettings, ITemperatureBasedSettings
    {
        [JsonProperty("mode")]
        [JsonConverter(typeof(StringEnumConverter))]
        public AsetekFanMode Mode { get; set; }

        [JsonProperty("percents")]
        public int Percents { get; set; }

        [JsonProperty("points-percents")]
        public List<int> PointsPercents { get; set; }

        [JsonProperty("points-temperatures")]
        public List<int> PointsTemperatures { get; set; }

        [JsonProperty("external-temp")]
        public string ExternalTemperatureSensor { get; set; }

        /// <summary>
        /// Both point lists start empty, so Verify can count them in Custom mode without a null
        /// check.
        /// </summary>
        public AsetekFanSettings()
        {
            PointsPercents = new List<int>();
            PointsTemperatures = new List<int>();
        }

        public override bool FillDefault()
        {
            Mode = AsetekFanMode.Balanced;
            return true;
        }
        public override bool Verify()
        {
            switch (Mode)
            {
                case AsetekFanMode.Default:
                case AsetekFanMode.Quiet:
                case AsetekFanMode.Balanced:
                case AsetekFanMode.Performance:
                case AsetekFanMode.Max:
                    return true;
                case AsetekFanMode.Fixed:
                    return Percents >= 0 && Percents <= 100;
                case AsetekFanMode.Custom:
                    // Custom needs exactly six of each: seven percents fail even if all lie in
                    // 0–100, and a single temperature of 101 fails the whole set.
                    return PointsPercents.Count == 6 && PointsTemperatures.Count == 6 && PointsPercents.All(p => p >= 0 && p <= 100) && PointsTemperatures.All(t => t >= 0 && t <= 100);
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
            // The alert copy sets only Mode, so its point lists are empty and its sensor name is
            // null.
            return new AsetekFanSettings()
            {
                Mode = AsetekFanMode.Max
            };
        }
    }
}
