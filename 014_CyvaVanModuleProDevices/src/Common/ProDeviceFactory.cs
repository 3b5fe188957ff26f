/*
 * Base for per-model factories. Subclasses build a device or bootloader from a HID handle, and the
 * public Create methods wrap those calls.
 */
namespace CyvaVan.Module.ProDevices.Common
{
	using HidSharp;

	internal abstract class ProDeviceFactory<TDevice, TBootloader> : IProDeviceFactory<TDevice, TBootloader>
		where TDevice : IProDevice
		where TBootloader : IProBootloader
	{
		protected readonly IProDeviceCommunicationProvider communicator;

		protected ProDeviceFactory(IProDeviceCommunicationProvider communicator)
		{
			this.communicator = communicator;
		}

		protected abstract TBootloader InitBootloader(ProDevicesProvider<TDevice, TBootloader> provider, HidDevice device);

		protected abstract TDevice InitDevice(ProDevicesProvider<TDevice, TBootloader> provider, HidDevice device);

		#region IProDeviceFactory

		/// <summary>
		/// Any exception during construction is swallowed and default is returned, which is null
		/// for reference types. Callers must treat that result as a device that could not be
		/// created.
		/// </summary>
		public TBootloader CreateBootloader(ProDevicesProvider<TDevice, TBootloader> provider, HidDevice device)
		{
			try
			{
				return this.InitBootloader(provider, device);
			}
			catch
			{
				return default(TBootloader);
			}
		}

		/// <summary>
		/// Same rule as CreateBootloader: a constructor that throws yields default instead of an
		/// exception.
		/// </summary>
		public TDevice CreateDevice(ProDevicesProvider<TDevice, TBootloader> provider, HidDevice device)
		{
			try
			{
				return this.InitDevice(provider, device);
			}
			catch
			{
				return default(TDevice);
			}
		}

		#endregion
	}
}
