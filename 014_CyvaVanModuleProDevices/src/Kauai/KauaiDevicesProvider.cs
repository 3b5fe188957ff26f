/*
 * Specializes the generic pro-device provider for Kauai by supplying the two USB product IDs that
 * tell a running device from one in bootloader mode. All other device and bootloader handling
 * comes from the base class.
 */
namespace CyvaVan.Module.ProDevices.Kauai
{
    using System.Globalization;
    using CyvaVan.Common.Shared.Communication;
    using CyvaVan.Module.ProDevices.Common;

    internal class KauaiDevicesProvider : ProDevicesProvider<IKauaiDevice, IKauaiBootloader>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="KauaiDevicesProvider" /> class
        /// </summary>
        /// <param name="factory">The factory.</param>
        public KauaiDevicesProvider(IProDeviceFactory<IKauaiDevice, IKauaiBootloader> factory, IInitialDevicesSettingsMonitor initialDeviceMonitor)
            : base(factory, initialDeviceMonitor)
        {
        }

        #endregion Constructors

        #region Properties

        /// <inheritdoc />
        protected override int BootloaderPid => int.Parse("0c1b", NumberStyles.AllowHexSpecifier);

        /// <inheritdoc />
        protected override int DevicePid => int.Parse("0c1a", NumberStyles.AllowHexSpecifier);

        #endregion Properties
    }
}
