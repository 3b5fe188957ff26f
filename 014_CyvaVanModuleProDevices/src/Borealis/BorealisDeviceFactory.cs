/*
 * Supplies the Borealis constructors to the generic ProDeviceFactory. Bootloader handles become
 * BorealisBootloader instances, and device handles become BorealisDevice instances that also
 * receive the communicator held by the base factory.
 */
using HidSharp;
using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices.Borealis
{
    internal sealed class BorealisDeviceFactory : ProDeviceFactory<IBorealisDevice, IBorealisBootloader>
    {
        public BorealisDeviceFactory(IProDeviceCommunicationProvider communicator)
            : base(communicator)
        {
        }

        protected override IBorealisBootloader InitBootloader(ProDevicesProvider<IBorealisDevice, IBorealisBootloader> provider, HidDevice device)
        {
            return new BorealisBootloader(device, provider);
        }

        protected override IBorealisDevice InitDevice(ProDevicesProvider<IBorealisDevice, IBorealisBootloader> provider, HidDevice device)
        {
            return new BorealisDevice(device, provider, communicator);
        }
    }
}
