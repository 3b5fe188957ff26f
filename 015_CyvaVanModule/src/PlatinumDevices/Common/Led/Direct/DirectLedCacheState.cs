namespace CyvaVan.Module.PlatinumDevices.Common.Led.Direct
{
    /// <summary>
    /// Indicates current cache state
    /// </summary>
    internal enum DirectLedCacheState
    {
        /// <summary>
        /// Cached and current settings are the same
        /// </summary>
        Equals,

        /// <summary>
        /// Cached and current settings have different items count
        /// </summary>
        DifferentCount,

        /// <summary>
        /// Cached and current settings are different
        /// </summary>
        DifferentColors
    }
}
