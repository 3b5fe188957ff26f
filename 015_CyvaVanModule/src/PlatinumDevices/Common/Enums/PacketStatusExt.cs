namespace CyvaVan.Module.PlatinumDevices.Common.Enums
{
    /// <summary>
    /// PacketStatus extensions
    /// </summary>
    public static class PacketStatusExt
    {
        /// <summary>
        /// Checks target flag in source value
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="target">The target.</param>
        /// <returns></returns>
        public static bool CheckBit(this PacketStatus source, PacketStatus target) => (source & target) != 0;
    }
}
