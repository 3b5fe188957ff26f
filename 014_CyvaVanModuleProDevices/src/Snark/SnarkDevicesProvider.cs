using System.Globalization;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices.Snark
{
    /// <inheritdoc />
    internal class SnarkDevicesProvider : ProDevicesProvider<ISnarkDevice, ISnarkBootloader>
    {
        /// <inheritdoc />
        public SnarkDevicesProvider(IProDeviceFactory<ISnarkDevice, ISnarkBootloader> factory,
            IInitialDevicesSettingsMonitor initialDeviceMonitor) 
            : base(factory, initialDeviceMonitor)
        {
        }

        /// <inheritdoc />
        protected override int BootloaderPid => int.Parse("1d07",
            NumberStyles.AllowHexSpecifier);

        /// <inheritdoc />
        protected override int DevicePid =>
            int.Parse("1d06", NumberStyles.AllowHexSpecifier);
    }
}
