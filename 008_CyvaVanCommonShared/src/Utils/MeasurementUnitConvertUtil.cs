/*
 * Linear temperature conversions: Celsius to and from Fahrenheit, and Celsius to and from the
 * value ConvertToCurrent produces. Each From method inverts its To method.
 */
namespace CyvaVan.Common.Shared.Utils
{
    public static class MeasurementUnitConvertUtil
    {
        //https://www.metric-conversions.org/temperature/celsius-to-fahrenheit.htm
        public const double FahrenheitScale = 1.8;
        public const double FahrenheitOffset = 32;
        /// <summary>
        /// Example: 100 °C gives 100 * 1.8 + 32 = 212 °F.
        /// </summary>
        public static double ConvertToFahrenheit(this double celsius)
        {
            return celsius * FahrenheitScale + FahrenheitOffset; 
        }

        public static double ConvertFromFahrenheit(double fahrenheit)
        {
            return (fahrenheit - FahrenheitOffset) / FahrenheitScale;
        }

        /// <summary>
        /// Example: 0 °C gives 125 * 56976 / 65520 ≈ 108.70. Each added degree lowers the result by
        /// 125 * 512 / 65520 ≈ 0.977.
        /// </summary>
        public static double ConvertToCurrent(double celcius)
        {
            return 125 * (56976 - celcius * 256 * 2) / 65520;
        }

        public static double ConvertFromCurrent(double current)
        {
            return (56976 - current / 125 * 65520) / 512;
        }
    }
}
