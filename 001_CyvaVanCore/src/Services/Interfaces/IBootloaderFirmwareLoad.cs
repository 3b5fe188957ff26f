using System;

using CyvaVan.Core.ViewModels;

namespace CyvaVan.Core.Services.Interfaces
{
    /// <summary>
    /// Loads firmware to a device through its bootloader
    /// </summary>
    public interface IBootloaderFirmwareLoad : IFirmwareUpdateable
    {
        /// <summary>
        /// Event that is called when firmware updating
        /// fails
        /// </summary>
        event EventHandler FirmwareUpdateError;

        /// <summary>
        /// Event that is called when firmware is
        /// loaded to device, before reconnect
        /// </summary>
        event EventHandler FirmwareLoaded;

        /// <summary>
        /// Event that informs about firmware update progress
        /// </summary>
        event EventHandler<int> FirmwareProcess;

        /// <summary>
        /// Method invoked when user wants to update firmware
        /// </summary>
        /// <param name="filePath">Loaded Firmware file path</param>
        void UpdateFirmware(string filePath);
    }
}
