namespace CyvaVan.Module.Dram
{
    /// <summary>
    /// Reported by the controller and set with SwitchMode.
    /// </summary>
    public enum DramRgbProMode : byte
    {
        /// <summary>
        /// Controller is in bootloader mode
        /// </summary>
        Bootloader = 0x00,

        /// <summary>
        /// Controller is in normal, application mode
        /// </summary>
        Application = 0x01,

        /// <summary>
        /// The controller reported a mode other than these
        /// </summary>
        Unknown = 0xFF
    }
}
