/*
 * Uses the same seven-entry shape as the other curves, with Temps from 50 to 58 paired by index
 * with Powers from 0 to 100. CPU_I9_9980XE_Curve and CPU_I9_109xxx_Curve inherit both tables
 * unchanged, and each read builds a new array.
 */
namespace CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves
{
    internal class CPU_I9_9920X_Curve : DefaultCurve
    {
        /// <summary>
        /// Temperatures
        /// </summary>
        public override byte[] Temps => new byte[]
        {
            50, // 0
            52, // 1
            54, // 2
            55, // 3
            56, // 4
            57, // 5
            58  // 6
        };

        /// <summary>
        /// Powers
        /// </summary>
        public override byte[] Powers => new byte[]
        {
            0, // 0
            20, // 1
            40, // 2
            55, // 3
            70, // 4
            85, // 5
            100  // 6
        };
    }
}
