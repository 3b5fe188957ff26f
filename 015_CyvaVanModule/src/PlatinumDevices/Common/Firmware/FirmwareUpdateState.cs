namespace CyvaVan.Module.PlatinumDevices.Common.Firmware
{
    /// <summary>
    /// Firmware update state.
    /// </summary>
    public enum FirmwareUpdateState
    {
        /// <summary>
        /// Firmware update started.
        /// </summary>
        Start,

        /// <summary>
        /// Firmware update in progress.
        /// </summary>
        Progress,
        
        /// <summary>
        /// Firmware update success.
        /// </summary>
        Success,

        /// <summary>
        /// Firmware update has failed.
        /// </summary>
        Fail
    }
}
