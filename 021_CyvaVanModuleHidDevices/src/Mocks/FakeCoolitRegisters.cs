/*
 * Simulates a Coolit device of one model. Readings are computed from the settings stored by
 * FakeHidRegisters and from a slow wave of liquid temperature. Port ranges come from CoolitUtils,
 * so a read is accepted only at the indices the real model has. Fan speed follows whichever of the
 * PWM, rpm or mode settings was written last for that port. The pump follows the mode stored at
 * its own index. LED colours are picked from the stored LED payload.
 */
using System;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Coolit;
using CyvaVan.Module.HidDevices.Coolit;

namespace CyvaVan.Module.HidDevices.Mocks
{
    /// <summary>
    /// A simulated Coolit device. Fans follow their fixed duty or speed, or their mode's curve
    /// over the liquid temperature (or the temperature written for the port); the pump follows
    /// its mode; LEDs show the colours of their mode.
    /// </summary>
    public class FakeCoolitRegisters : FakeHidRegisters
    {
        /// <summary>
        /// The top speed that fan percentages are scaled against.
        /// </summary>
        private const int FanMaxRpm = 2000;

        /// <summary>
        /// The top speed that pump percentages are scaled against.
        /// </summary>
        private const int PumpMaxRpm = 2900;

        private readonly CoolitModel model;

        public FakeCoolitRegisters(CoolitModel model)
        {
            this.model = model;
        }

        public override byte Identify()
        {
            return (byte)model;
        }

        protected override byte[] ReadValue(Enum register, int index)
        {
            var type = (CoolitSensorType)register;
            // Fans start at port 0, and the pump starts right after them. For an H100i the first
            // pump port is 2, so index 2 is its only valid index.
            var first = CoolitUtils.GetFirstPort(model, type);
            // Math.Max(1, ...) keeps one index open for kinds the model counts as zero. The
            // EliteAcPump has no fans, yet fan index 0 is still readable.
            if (index < first || index >= first + Math.Max(1, CoolitUtils.GetMaxSensorsCount(model, type)))
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            switch (type)
            {
                case CoolitSensorType.DeviceName:
                    return Text(model.ToString());
                case CoolitSensorType.FirmwareVersion:
                    return Text("2.0.4");
                case CoolitSensorType.Temperature:
                    // Each temperature port reads 1.5 degrees higher than the one before it.
                    return Number(LiquidTemperature() + index * 1.5);
                case CoolitSensorType.FanRpm:
                    return Number(FanRpm(index));
                case CoolitSensorType.PumpRpm:
                    // The pump reads the fan mode setting stored under its own port index.
                    return Number(ModeRpm(Setting(CoolitControllerType.FanMode, index), LiquidTemperature(), PumpMaxRpm));
                case CoolitSensorType.LedColor:
                    return LedColor(index);
                default:
                    throw new ArgumentOutOfRangeException(nameof(register));
            }
        }

        protected override void CheckWrite(Enum register, int index, byte[] data)
        {
            // Accepts any controller type with a non-empty payload at an index below 6.
            if (!(register is CoolitControllerType) || index >= 6 || data.Length == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(register));
            }
        }

        private double LiquidTemperature()
        {
            // The liquid temperature swings between 26 and 34 degrees over a 120 second period.
            return 30 + 4 * Wave(120);
        }

        private double FanRpm(int port)
        {
            var manual = Setting(CoolitControllerType.FanManualTemperature, port);
            // A manual temperature written for the port takes the place of the liquid temperature,
            // but only in the mode curves.
            var temperature = manual != null ? BitConverter.ToSingle(manual, 0) : LiquidTemperature();

            // When nothing has been written to the port, the result is null and the default branch
            // runs.
            switch (LatestOf(port, CoolitControllerType.FanPWM, CoolitControllerType.FanRPM, CoolitControllerType.FanMode) as CoolitControllerType?)
            {
                case CoolitControllerType.FanPWM:
                    // The first byte is a percentage: 50 gives 2000 * 50 / 100 = 1000 rpm.
                    return FanMaxRpm * Setting(CoolitControllerType.FanPWM, port)[0] / 100.0;
                case CoolitControllerType.FanRPM:
                    var rpm = Setting(CoolitControllerType.FanRPM, port);
                    // A payload of 4 or more bytes is read as Int32; a shorter one is read as
                    // Int16.
                    return rpm.Length >= 4 ? BitConverter.ToInt32(rpm, 0) : BitConverter.ToInt16(rpm, 0);
                case CoolitControllerType.FanMode:
                    return ModeRpm(Setting(CoolitControllerType.FanMode, port), temperature, FanMaxRpm);
                default:
                    // With no speed setting at all, the fan follows the default mode curve.
                    return ModeRpm(null, temperature, FanMaxRpm);
            }
        }

        /// <summary>
        /// Mode payload: a zero byte, the mode as a 4-byte integer, then for the custom mode the
        /// curve's temperatures (one byte each) and their values (2 bytes each, a percentage up
        /// to 100, else rpm).
        /// </summary>
        private static double ModeRpm(byte[] data, double temperature, int maxRpm)
        {
            // A missing payload, or one shorter than 5 bytes, is treated as the default mode.
            var mode = data != null && data.Length >= 5 ? (CoolitFanMode)BitConverter.ToInt32(data, 1) : CoolitFanMode.Default;
            if (mode == CoolitFanMode.Custom)
            {
                // Each curve point takes 3 bytes, one for its temperature and two for its value. A
                // 14 byte payload gives (14 - 5) / 3 = 3 points.
                var count = (data.Length - 5) / 3;
                var temperatures = data.Skip(5).Take(count).Select(t => (double)t).ToArray();
                // The values start after all the temperatures. A value of 50 on a fan means 1000
                // rpm, while a value of 1200 is taken as rpm.
                var values = Enumerable.Range(0, count).Select(i => (double)BitConverter.ToInt16(data, 5 + count + i * 2))
                    .Select(v => v <= 100 ? maxRpm * v / 100 : v).ToArray();
                return Interpolate(temperatures, values, temperature);
            }

            // The preset modes run from 30 % at 25 degrees to 100 % at 60, scaled by the mode.
            var percent = 30 + (temperature - 25) * 2;
            switch (mode)
            {
                case CoolitFanMode.Quiet:
                    percent *= 0.8;
                    break;
                case CoolitFanMode.Performance:
                    percent *= 1.25;
                    break;
                case CoolitFanMode.FanModeMax:
                    percent = 100;
                    break;
            }

            // The percentage is clamped to between 20 and 100. For a fan at 40 % this gives 800
            // rpm.
            return maxRpm * Math.Max(20, Math.Min(100, percent)) / 100;
        }

        private static double Interpolate(double[] xs, double[] ys, double x)
        {
            // An empty curve gives 0 rpm.
            if (xs.Length == 0)
            {
                return 0;
            }

            // Temperatures below the first point hold the first value, and those above the last
            // point hold the last value.
            if (x <= xs[0])
            {
                return ys[0];
            }

            for (var i = 1; i < xs.Length; i++)
            {
                if (x <= xs[i])
                {
                    // Linear between neighbouring points: with (30, 800) and (40, 1200), a
                    // temperature of 35 gives 1000.
                    return ys[i - 1] + (ys[i] - ys[i - 1]) * (x - xs[i - 1]) / (xs[i] - xs[i - 1]);
                }
            }

            return ys[ys.Length - 1];
        }

        /// <summary>
        /// LED payload: a zero byte, the mode, four RGB colours, three temperature limits.
        /// Two and four colour modes change colour every second; the temperature mode picks the
        /// colour by the liquid temperature.
        /// </summary>
        private byte[] LedColor(int port)
        {
            var data = Setting(CoolitControllerType.LedMode, port);
            // A missing LED payload, or one shorter than 17 bytes, reads as white.
            if (data == null || data.Length < 17)
            {
                return new byte[] { 255, 255, 255 };
            }

            int color;
            switch ((CoolitLedMode)data[1])
            {
                case CoolitLedMode.TwoColor:
                    // Switches colour once per wall-clock second, cycling through colours 0 and 1.
                    color = (int)(DateTime.Now.Ticks / TimeSpan.TicksPerSecond % 2);
                    break;
                case CoolitLedMode.FourColor:
                    color = (int)(DateTime.Now.Ticks / TimeSpan.TicksPerSecond % 4);
                    break;
                case CoolitLedMode.TemperatureBased:
                    var temperature = LiquidTemperature();
                    // Counts the limits the temperature has reached, 0 to 3, and so picks one of
                    // the four colours.
                    color = data.Skip(14).Take(3).Count(limit => temperature >= limit);
                    break;
                default:
                    color = 0;
                    break;
            }

            // Colour n sits at bytes 2 + 3n to 4 + 3n. Colour 3 ends at byte 13, just before the
            // limits.
            return data.Skip(2 + color * 3).Take(3).ToArray();
        }
    }
}
