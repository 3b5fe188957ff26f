namespace CyvaVan.Module.PlatinumDevices.Common
{
    /// <summary>
    /// Defines adaptive sleep operation modes.
    /// </summary>
    internal enum AdaptiveSleepMode
    {
        /// <summary>
        /// 'Collecting' mode
        /// </summary>
        Collecting,

        /// <summary>
        /// 'Processing' mode
        /// </summary>
        Processing
    }
}
