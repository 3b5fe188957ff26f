namespace CyvaVan.Core.ViewModels.Sensors
{
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Utils;
    using CyvaVan.Core.Services;
    using CyvaVan.Core.Utils;

    /// <summary>
    /// The temperature based sensor base class.
    /// </summary>
    public abstract class LedColorSensorViewModelBase : AlertStateNotifiableSensorViewModel<RgbColor>
    {
        /// <summary>
        /// The minimum temperature has default value 0 degrees celsius.
        /// </summary>
        protected const byte MinTemperatureCelsiusDefault = 0;

        /// <summary>
        /// The maximum temperature has default value 100 degrees celsius.
        /// </summary>
        protected const byte MaxTemperatureCelsiusDefault = 100;

        /// <summary>
        /// Initializes a new instance of the <see cref="LedColorSensorViewModelBase" /> class.
        /// </summary>
        /// <param name="parentDevice">The parent.</param>
        /// <param name="sensorName">The original sensor name.</param>
        /// <param name="appServices">The app services.</param>
        /// <param name="orderNumber">The sensor order nuber in device definition.</param>
        public LedColorSensorViewModelBase(DeviceViewModelBase parentDevice, string sensorName, IAppCommonServices appServices, int sensorOrderNumber = -1)
            : base(parentDevice, string.Empty, sensorName, appServices, sensorOrderNumber)
        {
        }

        /// <summary>
        /// Gets main color.
        /// </summary>
        public abstract RgbColor MainLed { get; }

        /// <summary>
        /// Gets CurrentTemperatureType.
        /// </summary>
        public TemperatureType CurrentTemperatureType
        {
            // Read from settings on every access, so a unit switch shows in the next read without
            // a cache.
            get { return this.AppServices.AppSettings.ClinkSettings.IsInCelcius ? TemperatureType.Celsius : TemperatureType.Fahrenheit; }
        }

        /// <summary>
        /// Gets a minimum temperature.
        /// </summary>
        public byte MinTemperature
        {
            // Ranges are kept in Celsius and converted only for display; with the defaults,
            // Fahrenheit shows 32 to 212.
            get { return this.ConvertToDialogTemperature(this.MinTemperatureCelsius); }
        }

        /// <summary>
        /// Gets a maximum temperature.
        /// </summary>
        public byte MaxTemperature
        {
            get { return this.ConvertToDialogTemperature(this.MaxTemperatureCelsius); }
        }

        /// <summary>
        /// Gets a minimum temperature in celsius.
        /// </summary>
        protected virtual byte MinTemperatureCelsius
        {
            get { return MinTemperatureCelsiusDefault; }
        }

        /// <summary>
        /// Gets a maximum temperature in celsius.
        /// </summary>
        protected virtual byte MaxTemperatureCelsius
        {
            get { return MaxTemperatureCelsiusDefault; }
        }

        /// <summary>
        /// Convert Celsius temperature to Dialog temperature.
        /// </summary>
        /// <param name="celsius">Temperature in celsius.</param>
        /// <returns>Dialog temperature.</returns>
        protected byte ConvertToDialogTemperature(double celsius)
        {
            // Any unit other than the two handled gives 0.
            double res = 0.0;
            switch (this.CurrentTemperatureType)
            {
                case TemperatureType.Celsius:
                    res = celsius;
                    break;
                case TemperatureType.Fahrenheit:
                    res = MeasurementUnitConvertUtil.ConvertToFahrenheit(celsius);
                    break;
            }

            // Rounded into a byte, so the result lies between 0 and 255.
            return MathUtil.RoundToByte(res);
        }

        /// <summary>
        /// Convert Dialog temperature to Celsius temperature.
        /// </summary>
        /// <param name="value">Dialog temperature.</param>
        /// <returns>Celsius temperature.</returns>
        protected double ConvertFromDialogTemperature(double value)
        {
            switch (this.CurrentTemperatureType)
            {
                case TemperatureType.Celsius:
                    return value;
                case TemperatureType.Fahrenheit:
                    return MeasurementUnitConvertUtil.ConvertFromFahrenheit(value);
            }

            // Reached only for a unit other than Celsius or Fahrenheit.
            return 0.0;
        }
    }
}
