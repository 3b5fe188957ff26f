namespace CyvaVan.Core.Services.Interfaces
{
    /// <summary>
    /// Called when user want to start device firmware update
    /// </summary>
    public interface IDeviceFirmwareStart
    {
        /// <summary>
        /// Starts process of firmware update
        /// </summary>
        /// <param name="path">Path to firmware file</param>
        void StartFirmwareUpdate(string path = null);
    }
}
