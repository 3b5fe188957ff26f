namespace CyvaVan.Module.PlatinumDevices.Common.Firmware
{
    /// <summary>
    /// Firmware update state.
    /// </summary>
    public enum FirmwareInterruptedState
    {
        /// <summary>
        /// Firmware update has failed.
        /// </summary>
        Failed,

        /// <summary>
        /// Device was not found.
        /// </summary>
        DeviceNotFound
    }
}
