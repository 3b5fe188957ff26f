/*
 * Binds the generic pro-device factory to Barbuda types, so the provider builds a
 * BarbudaBootloader or a BarbudaDevice for each HID device it finds.
 */
namespace CyvaVan.Module.ProDevices.Barbuda
{
	using CyvaVan.Module.ProDevices.Common;

	using HidSharp;

	internal sealed class BarbudaDeviceFactory : ProDeviceFactory<IBarbudaDevice, IBarbudaBootloader>
	{
		public BarbudaDeviceFactory(IProDeviceCommunicationProvider communicator)
			: base(communicator)
		{
		}

		protected override IBarbudaBootloader InitBootloader(ProDevicesProvider<IBarbudaDevice, IBarbudaBootloader> provider, HidDevice device)
		{
			return new BarbudaBootloader(device, provider);
		}

		protected override IBarbudaDevice InitDevice(ProDevicesProvider<IBarbudaDevice, IBarbudaBootloader> provider, HidDevice device)
		{
			// Passes on the communicator held by the base class.
			return new BarbudaDevice(device, provider, this.communicator);
		}
	}
}
