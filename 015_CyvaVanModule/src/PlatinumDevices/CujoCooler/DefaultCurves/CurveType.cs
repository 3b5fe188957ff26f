namespace CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves
{
    /// <summary>
    /// Provides element code names to identify right instance
    /// </summary>
    internal enum CurveType
    {
        /// <summary>
        /// Selects which default curve applies.
        /// </summary>
        CPU,
        GPU
    }
}
