using System;

using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Core.ViewModels
{
    /// <summary>
    /// Basic information for viewmodels used in firmware update,
    /// which can only work with device firmware version
    /// </summary>
    public interface IFirmwareUpdateable
    {
        /// <summary>
        /// Event that indicates some version on device was changed
        /// <para>Gives version value out</para>
        /// </summary>
        IObservable<String> OnSetVersion { get; }

        /// <summary>
        /// Device firmware version
        /// </summary>
        String FirmwareVersion { get; }

        /// <summary>
        /// Firmware version available to update
        /// </summary>
        String FirmwareVersionAvailable { get; set; }

        /// <summary>
        /// Device instance type
        /// </summary>
        DeviceInstance InstanceKey { get; set; }
    }
}
