namespace CyvaVan.DeviceCache.Items.Settings.Pump
{
    /// <summary>
    /// Coolit device can have different pump modes
    /// </summary>
    public enum CoolitPumpMode
    {
        /// <summary>
        /// 0x08 mode
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "quiet")]
        Quiet = 0x08,

        /// <summary>
        /// 0x0C mode
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "perfomance")]
        Perfomance = 0x0C,
    }
}
