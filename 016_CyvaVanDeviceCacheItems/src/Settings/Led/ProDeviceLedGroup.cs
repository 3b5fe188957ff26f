/*
 * Holds one ProDeviceLedGroup as mapped to JSON: an LED range given by StartIndex and Length, an
 * effect mode, colours, temperatures, speed, direction and an optional sensor name. Verify applies
 * colour-count rules per mode, and the alert copy turns the same range into a single static
 * colour. HasExternalTemperatureSensor lets ProDeviceLedChannel ask whether any of its groups
 * names a sensor.
 */
using System.Collections.Generic;
using CyvaVan.DeviceCache.Items.Settings.Led.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.Settings.Led
{
    [System.Serializable]
    public class ProDeviceLedGroup
    {
        [JsonProperty("start-index")]
        public int StartIndex { get; set; }

        [JsonProperty("length")]
        public int Length { get; set; }

        [JsonProperty("group-mode")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ProDeviceLedGroupMode GroupMode { get; set; }

        [JsonProperty("colors")]
        public List<string> Colors { get; set; }

        [JsonProperty("temperatures")]
        public List<int> Temperatures { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("speed")]
        public ProDeviceLedGroupSpeed Speed { get; set; }

        [JsonProperty("direction")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ProDeviceLedGroupDirection Direction { get; set; }

        [JsonProperty("external-temp")]
        public string ExternalTemperatureSensor { get; set; }

        public ProDeviceLedGroup()
        {
            Colors = new List<string>();
            Temperatures = new List<int>();
        }

        public bool Verify()
        {
            switch (GroupMode)
            {
                case ProDeviceLedGroupMode.RainbowWave:
                case ProDeviceLedGroupMode.Rainbow:
                case ProDeviceLedGroupMode.SuperX:
                    return true;
                case ProDeviceLedGroupMode.ColorShift:
                case ProDeviceLedGroupMode.ColorPulse:
                case ProDeviceLedGroupMode.ColorWave:
                case ProDeviceLedGroupMode.Visor:
                case ProDeviceLedGroupMode.Strobing:
                    // These modes take either no colours or at least two: 0 passes, 1 fails and 3
                    // passes.
                    return Colors.Count == 0 || Colors.Count >= 2;
                case ProDeviceLedGroupMode.Temperature:
                    // Counts here are minimums only, with no 0–100 range check on the
                    // temperatures, unlike CoolitLedSettings.
                    return Colors.Count >= 3 && Temperatures.Count >= 3;
                case ProDeviceLedGroupMode.Static:
                case ProDeviceLedGroupMode.Marquee:
                    return Colors.Count >= 1;
                case ProDeviceLedGroupMode.Sequential:
                    // Any count passes, since every count is either 0 or at least 1.
                    return Colors.Count == 0 || Colors.Count >= 1;
                default:
                    return false;
            }
        }

        internal ProDeviceLedGroup GetAlertSettings(string color)
        {
            // Speed, Direction, Temperatures and the sensor name stay at their defaults, so the
            // alert group names no external sensor.
            return new ProDeviceLedGroup()
            {
                GroupMode = ProDeviceLedGroupMode.Static,
                Colors = new List<string>() { color },
                Length = this.Length,
                StartIndex = this.StartIndex
            };
        }

        internal bool HasExternalTemperatureSensor()
        {
            return !string.IsNullOrWhiteSpace(this.ExternalTemperatureSensor);
        }
    }
}
