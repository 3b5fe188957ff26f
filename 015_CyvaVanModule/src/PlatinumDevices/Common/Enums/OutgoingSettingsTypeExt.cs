namespace CyvaVan.Module.PlatinumDevices.Common.Enums
{
    /// <summary>
    /// OutgoingSettingsType extensions
    /// </summary>
    internal static class OutgoingSettingsTypeExt
    {
        /// <summary>
        /// Queries whether type includes target types
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="target">The target.</param>
        /// <returns></returns>
        public static bool BitwiseEquals(this OutgoingSettingsType source, OutgoingSettingsType target) => (byte)((byte)source & (byte)target) == (byte)target;
    }
}
