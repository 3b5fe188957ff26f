/*
 * Gives DefaultCurve two seven-entry tables that line up by index: Temps rise from 40 to 48 and
 * Powers from 0 to 100, so 40 pairs with 0 and 48 pairs with 100. Each read of either property
 * returns a new array.
 */
namespace CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves
{
    internal class CPU_I9_9900K_Curve : DefaultCurve
    {
        /// <summary>
        /// Temperatures
        /// </summary>
        public override byte[] Temps => new byte[]
        {
            40, // 0
            42, // 1
            44, // 2
            45, // 3
            46, // 4
            47, // 5
            48  // 6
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
