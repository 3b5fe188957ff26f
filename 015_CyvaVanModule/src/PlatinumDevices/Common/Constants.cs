namespace CyvaVan.Module.PlatinumDevices.Common
{
    /// <summary>
    /// Common constants
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// Lenght of the packet.
        /// </summary>
        public static byte PacketLenght = 64;

        /// <summary>
        /// Lenght of the payload of XMC mode.
        /// </summary>
        public static byte XMCPayloadLenght = 63;

    }
}
