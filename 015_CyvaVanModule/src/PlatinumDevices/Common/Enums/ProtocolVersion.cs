namespace CyvaVan.Module.PlatinumDevices.Common.Enums
{
    /// <summary>
    /// Commands description version
    /// </summary>
    internal enum ProtocolVersion : byte
    {
        /// <summary>
        /// Unknown is zero, the default for an unset value.
        /// </summary>
        Unknown = 0x00,
        V01     = 0x01,
        V02     = 0x02,
    }
}
