namespace CyvaVan.Module.PlatinumDevices.Common.Enums
{
    /// <summary>
    /// Message level definitions
    /// </summary>
    public enum MessageLevel
    {
        /// <summary>
        /// Only these two levels exist.
        /// </summary>
        Low = 0x00,
        Mid = 0x01,
    }
}
