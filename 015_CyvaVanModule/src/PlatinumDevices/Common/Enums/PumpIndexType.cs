namespace CyvaVan.Module.PlatinumDevices.Common.Enums
{
    /// <summary>
    /// Hardware pump index type
    /// </summary>
    public enum PumpIndexType : byte
    {
        /// <summary>
        /// Only two pump slots exist.
        /// </summary>
        Index0 = 0,
        Index1 = 1
    }
}
