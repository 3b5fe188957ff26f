namespace CyvaVan.DeviceCache.Items.Settings.Fan
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CyvaVan.DeviceCache.Items.Devices;
    using CyvaVan.DeviceCache.Items.Settings.Fan.Enums;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    /// <summary>
    /// Psu fan settings
    /// </summary>
    [Serializable]
    public class PsuFanSettings : BaseFanSettings, ITemperatureBasedSettings
    {
        /// <summary>
        /// Both curve lists start empty, so a new instance fails Verify in Custom mode until six
        /// points are filled in.
        /// </summary>
        public PsuFanSettings()
        {
            this.PointsPercents = new List<int>();
            this.PointsTemperatures =  new List<int>();
        }
        /// <summary>
        /// Get or set mode depend on <see cref="PsuFanMode"/>
        /// </summary>
        [JsonProperty("mode")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PsuFanMode Mode { get; set; }

        /// <summary>
        /// Gets or sets the fixed percents value.
        /// Available if <see cref="Mode"/> set to <see cref="PsuFanMode.Fixed"/>
        /// </summary>
        /// <value>
        /// The percents.
        /// </value>
        [JsonProperty("percents")]
        public int Percents { get; set; }

        /// <summary>
        /// Gets or sets the points percents.
        /// Available if <see cref="Mode"/> set to <see cref="PsuFanMode.Custom"/>
        /// </summary>
        /// <value>
        /// The points percents.
        /// Length always should be 6.
        /// </value>
        [JsonProperty("points-percents")]
        public List<int> PointsPercents { get; set; }

        /// <summary>
        /// Gets or sets the points temperatures.
        /// Available if <see cref="Mode"/> set to <see cref="PsuFanMode.Custom"/>
        /// </summary>
        /// <value>
        /// The points temperatures.
        /// Length always should be 6.
        /// </value>
        [JsonProperty("points-temperatures")]
        public List<int> PointsTemperatures { get; set; }

        /// <summary>
        /// Gets or sets the name of the attached external temperature sensor.
        /// </summary>
        /// <value>
        /// The name of the attached external temperature sensor.
        /// </value>
        [JsonProperty("external-temp")]
        public string ExternalTemperatureSensor { get; set; }

        /// <summary>
        /// Fills the default.
        /// </summary>
        /// <returns></returns>
        public override bool FillDefault()
        {
            this.Mode = PsuFanMode.Default;

            return true;
        }

        /// <summary>
        /// Only Default and FanModeMax pass without further checks; any mode not listed in the
        /// switch returns false.
        /// </summary>
        public override bool Verify()
        {
            switch (this.Mode)
            {
                case PsuFanMode.Default:
                case PsuFanMode.FanModeMax:
                    return true;
                case PsuFanMode.Fixed:
                    return this.Percents >= 0 && this.Percents <= 100;
                case PsuFanMode.Custom:
                    // Custom needs exactly six points in each list, with every percent and every
                    // temperature in 0..100; five or seven points fail.
                    return this.PointsPercents.Count == 6 &&
                           this.PointsTemperatures.Count == 6 &&
                           this.PointsPercents.All(p => p >= 0 && p <= 100) &&
                           this.PointsTemperatures.All(t => t >= 0 && t <= 100);
            }

            return false;
        }

        public bool HasExternalTemperatureSensor()
        {
            return string.IsNullOrWhiteSpace(this.ExternalTemperatureSensor) == false;
        }

        /// <summary>
        /// The result is the external temperature value, then one byte per curve temperature, then
        /// one byte per curve percent, in that order.
        /// </summary>
        public byte[] GetExternalTemperatureBytes(BaseDevice parentDevice)
        {
            // The & 0xFF keeps only the low byte, so 300 would be sent as 44; Verify holds the
            // points to 0..100, so valid data is never cut.
            var ret = new IEnumerable<byte>[]
                                {
                                    GlobalLocator.ExternalTemperatureService.GetExternalTemperature(parentDevice, this.ExternalTemperatureSensor).ConvertToBytesOnlyValue(),
                                    this.PointsTemperatures.Select(t => (byte) (t & 0x000000FF)),
                                    this.PointsPercents.Select(p => (byte) (p & 0x000000FF))
                                }
                .SelectMany(c => c);
            return ret.ToArray();
        }

        /// <summary>
        /// The alert fallback drives the fan at full speed and leaves the curve lists empty, which
        /// Verify accepts for FanModeMax.
        /// </summary>
        internal override BaseSettings GetAlertSettings()
        {
            return new PsuFanSettings
                       {
                           Mode = PsuFanMode.FanModeMax,
                       };
        }
    }
}
