/*
 * Pairs seven Temps from 40 to 57 by index with Powers 0, 30, 50, 60, 70, 85 and 100, so 50 pairs
 * with 60 and 57 with 100. Both getters build a new array on each read.
 */
namespace CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves
{
    internal class GPU_RTX_2080_Curve : DefaultCurve
    {
        /// <summary>
        /// Temperatures
        /// </summary>
        public override byte[] Temps => new byte[]
        {
            40, // 0
            42, // 1
            45, // 2
            50, // 3
            52, // 4
            55, // 5
            57  // 6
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
