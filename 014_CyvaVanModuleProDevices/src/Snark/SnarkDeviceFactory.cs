/*
 * Supplies the generic PRO device factory with the Snark constructors. Bootloaders get the HID
 * device and the provider; normal devices also get the communicator held by the base.
 */
using CyvaVan.Module.ProDevices.Common;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Snark
{
    /// <inheritdoc />
    internal sealed class SnarkDeviceFactory : ProDeviceFactory<ISnarkDevice, ISnarkBootloader>
    {
        /// <inheritdoc />
        public SnarkDeviceFactory(IProDeviceCommunicationProvider communicator) : base(communicator)
        {
        }

        /// <inheritdoc />
        protected override ISnarkBootloader InitBootloader(ProDevicesProvider<ISnarkDevice, ISnarkBootloader> provider,
            HidDevice device)
        {
            // Bootloaders are built without the communicator.
            return new SnarkBootloader(device, provider);
        }

        /// <inheritdoc />
        protected override ISnarkDevice InitDevice(ProDevicesProvider<ISnarkDevice, ISnarkBootloader> provider,
            HidDevice device)
        {
            return new SnarkDevice(device, provider, communicator);
        }
    }
}
