namespace CyvaVan.DeviceCache.Items.Settings.Pump
{
    /// <summary>
    /// Aspetek device can have different pump modes
    /// </summary>
    public enum AsetekPumpMode
    {
        /// <summary>
        /// Quiet mode
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "quiet")]
        Quiet,

        /// <summary>
        /// Performance mode
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "perfomance")]
        Perfomance
    }
}
