using System.Linq;
using CyvaVan.Common;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler
{
    /// <summary>
    /// Reads a fan curve at a temperature (whole degrees, as the preset curves are read): linear
    /// between the two points around it, the first power below the curve and the last above it.
    /// </summary>
    internal static class CurveInterpolator
    {
        public static byte Interpolate(float temperature, FanCurveSettings curve)
        {
            return (byte)TwoArraysInterpolationHelper.Interpolate(
                curve.Temps.Select(t => (int)t).ToArray(),
                curve.Powers.Select(p => (int)p).ToArray(),
                (int)temperature);
        }
    }
}
