namespace CyvaVan.Core.ViewModels
{
    /// <summary>
    /// Interface to contain the version of a device's bootloader.
    /// </summary>
    public interface IContainsBootloaderVersion
    {
        /// <summary>
        /// The name of the device.
        /// </summary>
        string DeviceName { get;  }

        /// <summary>
        /// The bootloader version of the device.
        /// </summary>
        string BootloaderVersion { get; }
    }
}
