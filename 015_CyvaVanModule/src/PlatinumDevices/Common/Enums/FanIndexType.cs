namespace CyvaVan.Module.PlatinumDevices.Common.Enums
{
    /// <summary>
    /// Hardware controller index type
    /// </summary>
    public enum FanIndexType : byte
    {
        /// <summary>
        /// Fan controller slot on the device.
        /// </summary>
        Index0 = 0,
        Index1 = 1,
        Index2 = 2
    }
}
