using System;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler
{
    /// <summary>
    /// Reads a fan curve at a temperature: linear between the two points around it, the first
    /// power below the curve and the last power above it. The curve's temperatures rise.
    /// </summary>
    internal static class CurveInterpolator
    {
        public static byte Interpolate(float temperature, FanCurveSettings curve)
        {
            var temps = curve.Temps;
            var powers = curve.Powers;
            int last = Math.Min(temps.Length, powers.Length) - 1;

            if (temperature <= temps[0])
            {
                return powers[0];
            }

            for (int i = 1; i <= last; i++)
            {
                if (temperature <= temps[i])
                {
                    float span = temps[i] - temps[i - 1];
                    if (span <= 0)
                    {
                        return powers[i];
                    }

                    float position = (temperature - temps[i - 1]) / span;
                    return (byte)Math.Round(powers[i - 1] + (powers[i] - powers[i - 1]) * position);
                }
            }

            return powers[last];
        }
    }
}
