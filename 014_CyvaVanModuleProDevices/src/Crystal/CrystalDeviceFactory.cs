/*
 * Gives the generic ProDeviceFactory the Crystal-specific constructors for devices and bootloaders
 * found over HID.
 */
namespace CyvaVan.Module.ProDevices.Crystal
{
    using Common;
    using HidSharp;

    internal sealed class CrystalDeviceFactory : ProDeviceFactory<ICrystalDevice, ICrystalBootloader>
    {
        public CrystalDeviceFactory(IProDeviceCommunicationProvider communicator)
            : base(communicator)
        {
        }

        protected override ICrystalBootloader InitBootloader(ProDevicesProvider<ICrystalDevice, ICrystalBootloader> provider,
            HidDevice device)
        {
            return new CrystalBootloader(device, provider);
        }

        protected override ICrystalDevice InitDevice(ProDevicesProvider<ICrystalDevice, ICrystalBootloader> provider,
            HidDevice device)
        {
            // Only devices get the communicator; bootloaders are built from the HID device and
            // provider alone.
            return new CrystalDevice(device, provider, this.communicator);
        }
    }
}
