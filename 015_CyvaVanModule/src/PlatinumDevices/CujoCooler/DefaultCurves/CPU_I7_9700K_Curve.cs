/*
 * Supplies a fixed seven-point default curve. Each read of Temps or Powers builds a new array, and
 * Temps[i] pairs with Powers[i] as one point.
 */
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves
{
    /// <summary>
    /// Default curve for CPU i7 9700K
    /// </summary>
    internal class CPU_I7_9700K_Curve : DefaultCurve
    {
        public override byte[] Temps
        {
            get { return new byte[] { 40, 42, 44, 45, 46, 47, 48 }; }
        }

        public override byte[] Powers
        {
            get { return new byte[] { 0, 20, 40, 55, 70, 85, 100 }; }
        }
    }
}
