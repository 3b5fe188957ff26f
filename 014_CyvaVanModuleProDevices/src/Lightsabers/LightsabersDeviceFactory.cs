/*
 * Tells the shared pro-device factory how to build lightsaber objects: a bootloader gets only the
 * HID device and provider, while a device also gets the factory's communicator.
 */
using CyvaVan.Module.ProDevices.Common;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Lightsabers
{
    internal sealed class LightsabersDeviceFactory : ProDeviceFactory<ILightsabersDevice, ILightsabersBootloader>
    {
        public LightsabersDeviceFactory(IProDeviceCommunicationProvider communicator) : base(communicator) { }

        protected override ILightsabersBootloader InitBootloader(ProDevicesProvider<ILightsabersDevice, ILightsabersBootloader> provider, HidDevice device) => new LightsabersBootloader(device, provider);
        protected override ILightsabersDevice InitDevice(ProDevicesProvider<ILightsabersDevice, ILightsabersBootloader> provider, HidDevice device) => new LightsabersDevice(device, provider, communicator);
    }
}
