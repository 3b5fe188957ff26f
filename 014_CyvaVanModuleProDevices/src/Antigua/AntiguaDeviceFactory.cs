/*
 * Builds Antigua device and bootloader objects from a HidDevice and its owning provider through
 * the two overrides of the generic factory. Only the device receives the communicator given to the
 * base constructor; the bootloader gets the HID handle and the provider alone.
 */
using CyvaVan.Module.ProDevices.Common;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Antigua
{
    internal sealed class AntiguaDeviceFactory : ProDeviceFactory<IAntiguaDevice, IAntiguaBootloader>
    {
        public AntiguaDeviceFactory( IProDeviceCommunicationProvider communicator ) : base( communicator )
        {
        }

        protected override IAntiguaBootloader InitBootloader( ProDevicesProvider<IAntiguaDevice, IAntiguaBootloader> provider, HidDevice device )
        {
            return new AntiguaBootloader( device, provider );
        }

        protected override IAntiguaDevice InitDevice( ProDevicesProvider<IAntiguaDevice, IAntiguaBootloader> provider, HidDevice device )
        {
            return new AntiguaDevice( device, provider, communicator );
        }
    }
}
