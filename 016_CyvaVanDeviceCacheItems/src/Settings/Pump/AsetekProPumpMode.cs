namespace CyvaVan.DeviceCache.Items.Settings.Pump
{
    /// <summary>
    /// Aspetek device can have different pump modes
    /// </summary>
    public enum AsetekProPumpMode
    {
        /// <summary>
        /// Quiet mode
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "quiet")]
        Quiet,

        /// <summary>
        /// Balanced mode
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "balanced")]
        Balanced,

        /// <summary>
        /// Performance mode
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "perfomance")]
        Perfomance,
    }
}
