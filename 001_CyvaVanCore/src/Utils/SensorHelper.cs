/*
 * Builds display titles for devices and sensors, and turns LED mode and direction enum values into
 * localized text through an IStringProvider. A sensor title joins the parent device's prefix name
 * and DeviceNumber with the sensor's name. A number of 0 adds no "#n" part, and
 * CyvaVanDevicesCollection assigns 0 when it finds a single device with a given prefix.
 */
namespace CyvaVan.Core.Utils
{

    using CyvaVan.Common.DevicesDefinitions.Coolit;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.Led;
    using CyvaVan.Core.Services;
    using CyvaVan.Core.ViewModels.Sensors;

    public static class SensorHelper
    {
        /// <summary>
        /// Appends the sensor name to the device title, e.g. ("Pump", 2, "Speed") gives "Pump #2
        /// Speed"; with num 0 the empty number leaves two spaces, "Pump  Speed".
        /// </summary>
        public static string GetTitle(string device, int num, string name)
        {
            return string.Format("{0} {1}", GetDeviceTitle(device, num), name);
        }

        public static string GetDeviceTitle(string device, int num)
        {
            // Only 0 suppresses the number; a negative value is still written, e.g. -1 gives
            // "#-1".
            string sensorNumStr = num != 0 ? string.Format("#{0}", num) : string.Empty;
            // The separating space is always added, so ("Pump", 0) gives "Pump " with a trailing
            // space.
            return string.Format("{0} {1}", device, sensorNumStr);
        }

        /// <summary>
        /// Returns null for a null sensor. Otherwise the name part is DialogViewName only when
        /// useViewName is true and that name is non-empty, and Name in every other case.
        /// </summary>
        public static string GetTitle(ISensorViewModel sensor, bool useViewName = false)
        {
            if (sensor != null)
            {

                return GetTitle(sensor.ParentDevice.DeviceNameForSensorPrefix, sensor.ParentDevice.DeviceNumber, useViewName && !string.IsNullOrEmpty(sensor.DialogViewName) ? 
                    sensor.DialogViewName : sensor.Name);
            }

            return null;
        }

        /// <summary>
        /// These extension methods are reached only as mode.ToString(loc). A call without the
        /// IStringProvider argument binds to the enum's own parameterless ToString, because an
        /// instance method wins over an extension.
        /// </summary>
        public static string ToString(this CoolitLedMode mode, IStringProvider loc)
        {
            switch (mode)
            {
                case CoolitLedMode.Static:
                    return loc.GetString("CoolitLed.Static");
                // The two- and four-color modes use the Cycle2 and Cycle4 keys, not their member
                // names.
                case CoolitLedMode.TwoColor:
                    return loc.GetString("CoolitLed.Cycle2");
                case CoolitLedMode.FourColor:
                    return loc.GetString("CoolitLed.Cycle4");
                // Every value other than the three above, including undefined numeric values, maps
                // to the temperature-based text.
                default:
                    return loc.GetString("CoolitLed.TempBased");
            }
        }

        public static string ToString(this LedStripMode mode, IStringProvider loc)
        {
            switch (mode)
            {
                // Keys follow the Type.Member pattern for every listed value here and in the two
                // methods below.
                case LedStripMode.RGBLedStrip:
                    return loc.GetString("LedStripMode.RGBLedStrip");
                case LedStripMode.RGBLedFan:
                    return loc.GetString("LedStripMode.RGBLedFan");
                case LedStripMode.RGBLedLlFan:
                    return loc.GetString("LedStripMode.RGBLedLlFan");
                case LedStripMode.RGBLedMlFan:
                    return loc.GetString("LedStripMode.RGBLedMlFan");
                case LedStripMode.RGBLedSpFan:
                    return loc.GetString("LedStripMode.RGBLedSpFan");
                case LedStripMode.RGBAirflow:
                    return loc.GetString("LedStripMode.RGBAirflow");
                case LedStripMode.Disconnected:
                    return loc.GetString("LedStripMode.Disconnected");
                // Unlisted values return an empty string with no lookup, unlike CoolitLedMode,
                // which falls back to a real key.
                default:
                    return string.Empty;
            }
        }
        public static string ToString(this LedStripGroupMode mode, IStringProvider loc)
        {
            switch (mode)
            {
                case LedStripGroupMode.RainbowWave:
                    return loc.GetString("LedStripGroupMode.RainbowWave");
                case LedStripGroupMode.ColorShift:
                    return loc.GetString("LedStripGroupMode.ColorShift");
                case LedStripGroupMode.ColorPulse:
                    return loc.GetString("LedStripGroupMode.ColorPulse");
                case LedStripGroupMode.ColorWarp:
                    return loc.GetString("LedStripGroupMode.ColorWarp");
                case LedStripGroupMode.ColorWave:
                    return loc.GetString("LedStripGroupMode.ColorWave");
                case LedStripGroupMode.Static:
                    return loc.GetString("LedStripGroupMode.Static");
                case LedStripGroupMode.Temperature:
                    return loc.GetString("LedStripGroupMode.Temperature");
                case LedStripGroupMode.Visor:
                    return loc.GetString("LedStripGroupMode.Visor");
                case LedStripGroupMode.Marquee:
                    return loc.GetString("LedStripGroupMode.Marquee");
                case LedStripGroupMode.Strobing:
                    return loc.GetString("LedStripGroupMode.Strobing");
                case LedStripGroupMode.Sequential:
                    return loc.GetString("LedStripGroupMode.Sequential");
                case LedStripGroupMode.Rainbow:
                    return loc.GetString("LedStripGroupMode.Rainbow");
                case LedStripGroupMode.Arc:
                    return loc.GetString("LedStripGroupMode.Arc");
                case LedStripGroupMode.Heartbeat:
                    return loc.GetString("LedStripGroupMode.Heartbeat");
                case LedStripGroupMode.Pong:
                    return loc.GetString("LedStripGroupMode.Pong");
                case LedStripGroupMode.RainbowWaveSequential:
                    return loc.GetString("LedStripGroupMode.RainbowWaveSequential");
                case LedStripGroupMode.ColorWaveSequential:
                    return loc.GetString("LedStripGroupMode.ColorWaveSequential");
                case LedStripGroupMode.SpiralRainbow:
                    return loc.GetString("LedStripGroupMode.SpiralRainbow");
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Any direction other than Forward or Backward produces an empty string.
        /// </summary>
        public static string ToString(this LedStripGroupDirection direction, IStringProvider loc)
        {
            switch (direction)
            {
                case LedStripGroupDirection.Forward:
                    return loc.GetString("LedStripGroupDirection.Forward");
                case LedStripGroupDirection.Backward:
                    return loc.GetString("LedStripGroupDirection.Backward");
                default:
                    return string.Empty;
            }
        }
    }
}
