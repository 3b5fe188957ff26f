/*
 * Supplies the shared pro-device factory with the concrete SpecOmega types, one for HID devices in
 * bootloader mode and one for devices in normal mode.
 */
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Module.ProDevices.Common;
using HidSharp;

namespace CyvaVan.Module.ProDevices.SpecOmega
{
    internal sealed class SpecOmegaDeviceFactory : ProDeviceFactory<ISpecOmegaDevice, ISpecOmegaBootloader>
    {
        public SpecOmegaDeviceFactory(IProDeviceCommunicationProvider communicator)
            : base(communicator)
        {
        }
       
        protected override ISpecOmegaBootloader InitBootloader(ProDevicesProvider<ISpecOmegaDevice, ISpecOmegaBootloader> provider, HidDevice device)
        {
            return new SpecOmegaBootloader(device, provider);
        }

        protected override ISpecOmegaDevice InitDevice(ProDevicesProvider<ISpecOmegaDevice, ISpecOmegaBootloader> provider, HidDevice device)
        {
            // Only the normal device receives the communicator held by the base factory; the
            // bootloader is built from the HID device and provider alone.
            return new SpecOmegaDevice(device, provider, this.communicator);
        }
    }
}
