namespace CyvaVan.Module.PlatinumDevices.Common.Settings
{
    /// <summary>
    /// Specifies which device cooling settings should be compared when searching within cache
    /// </summary>
    internal enum CoolingSettingsComparisonMode
    {
        /// <summary>
        /// Compares both cooling mode and custom curves
        /// </summary>
        CurveAndMode,

        /// <summary>
        /// Compares only custom curves
        /// </summary>
        CurveOnly
    }
}
