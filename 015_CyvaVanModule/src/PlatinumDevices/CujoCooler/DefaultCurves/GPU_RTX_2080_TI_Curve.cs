/*
 * Pairs seven Temps from 40 to 50 by index with the same Powers as GPU_RTX_2080_Curve, reaching
 * 100 at 50, a steeper rise. GPU_RTX_2080_Super_Curve inherits both tables unchanged.
 */
namespace CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves
{
    internal class GPU_RTX_2080_TI_Curve : DefaultCurve
    {
        /// <summary>
        /// Temperatures
        /// </summary>
        public override byte[] Temps => new byte[]
        {
            40, // 0
            41, // 1
            45, // 2
            47, // 3
            48, // 4
            49, // 5
            50  // 6
        };

        /// <summary>
        /// Powers
        /// </summary>
        public override byte[] Powers => new byte[]
        {
            0, // 0
            30, // 1
            50, // 2
            60, // 3
            70, // 4
            85, // 5
            100  // 6
        };
    }
}
