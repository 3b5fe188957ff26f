/*
 * Builds Jotun device and bootloader objects for the generic pro-device provider. The device
 * receives the communicator given to the base constructor, while the bootloader is built from the
 * HID handle and the provider only.
 */
using CyvaVan.Module.ProDevices.Common;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Jotun
{
    internal sealed class JotunDeviceFactory : ProDeviceFactory<IJotunDevice, IJotunBootloader>
    {
        public JotunDeviceFactory( IProDeviceCommunicationProvider communicator ) : base( communicator )
        {
        }

        protected override IJotunBootloader InitBootloader( ProDevicesProvider<IJotunDevice, IJotunBootloader> provider, HidDevice device )
        {
            return new JotunBootloader( device, provider );
        }

        protected override IJotunDevice InitDevice( ProDevicesProvider<IJotunDevice, IJotunBootloader> provider, HidDevice device )
        {
            return new JotunDevice( device, provider, communicator );
        }
    }
}
