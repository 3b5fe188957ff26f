namespace CyvaVan.Module.PlatinumDevices.Tamriel
{
    /// <summary>
    /// Provides Tamriel specific variable speed constants
    /// </summary>
    internal class TamrielVariableSpeedDefinitions
    {
        // CPU load ranges -> Switch to 'Mode'
        public static int[] QuietRange = new int[] { 0, 30 };      // Load -> 'Quiet'
        /// <summary>
        /// Ranges are inclusive and contiguous; for example a load of 45 lies in 31 to 60 and maps
        /// to Balanced.
        /// </summary>
        public static int[] BalancedRange = new int[] { 31, 60 };  // Load -> 'Balanced'
        /// <summary>
        /// The upper bound 100 matches the top of a percentage load.
        /// </summary>
        public static int[] PerformanceRange = new int[] { 61, 100 }; // Load -> 'Performance'
    }
}
