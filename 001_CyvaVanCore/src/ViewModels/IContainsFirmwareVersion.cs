namespace CyvaVan.Core.ViewModels
{
    /// <summary>
    /// Interface to contain the version of a device's firmware.
    /// </summary>
    public interface IContainsFirmwareVersion
    {
        /// <summary>
        /// The name of the device.
        /// </summary>
        string DeviceName { get;  }

        /// <summary>
        /// The firmware version of the device.
        /// </summary>
        string FirmwareVersion { get; }
    }
}
