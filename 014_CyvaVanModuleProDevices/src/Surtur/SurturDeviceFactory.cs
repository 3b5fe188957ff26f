/*
 * Surtur factory hooks: devices get the shared communicator along with the provider, while
 * bootloaders get only the provider and the HID device.
 */
using CyvaVan.Module.ProDevices.Common;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Surtur
{
    internal sealed class SurturDeviceFactory : ProDeviceFactory<ISurturDevice, ISurturBootloader>
    {
        public SurturDeviceFactory(IProDeviceCommunicationProvider communicator) : base(communicator)
        {
        }

        protected override ISurturBootloader InitBootloader(ProDevicesProvider<ISurturDevice, ISurturBootloader> provider, HidDevice device)
        {
            return new SurturBootloader(device, provider);
        }

        protected override ISurturDevice InitDevice(ProDevicesProvider<ISurturDevice, ISurturBootloader> provider,
        HidDevice device)
        {
            // The communicator is held by the base factory, which receives it through the
            // constructor.
            return new SurturDevice(device, provider, this.communicator);
        }
    }
}
