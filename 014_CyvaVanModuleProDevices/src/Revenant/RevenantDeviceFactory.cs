/*
 * Supplies the Revenant types to ProDeviceFactory. InitDevice builds a RevenantDevice that also
 * receives the communicator given to this factory, and InitBootloader builds a RevenantBootloader.
 * Both receive the provider and the HID device.
 */
using CyvaVan.Module.ProDevices.Common;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Revenant
{
    internal sealed class RevenantDeviceFactory : ProDeviceFactory<IRevenantDevice, IRevenantBootloader>
    {
        public RevenantDeviceFactory(IProDeviceCommunicationProvider communicator) : base(communicator)
        {
        }

        protected override IRevenantBootloader InitBootloader(ProDevicesProvider<IRevenantDevice, IRevenantBootloader> provider, HidDevice device)
        {
            return new RevenantBootloader(device, provider);
        }

        protected override IRevenantDevice InitDevice(ProDevicesProvider<IRevenantDevice, IRevenantBootloader> provider, HidDevice device)
        {
            return new RevenantDevice(device, provider, communicator);
        }
    }
}
