/*
 * Plugs Kauai types into the generic pro-device factory through two hooks. One builds a
 * KauaiBootloader and the other a KauaiDevice, each given the owning provider and the HID device.
 */
namespace CyvaVan.Module.ProDevices.Kauai
{
    using CyvaVan.Module.ProDevices.Common;
    using HidSharp;

    internal class KauaiDeviceFactory : ProDeviceFactory<IKauaiDevice, IKauaiBootloader>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="KauaiDeviceFactory" /> class
        /// </summary>
        public KauaiDeviceFactory(IProDeviceCommunicationProvider communicator)
            : base(communicator)
        {
        }

        #endregion Constructors

        #region Methods

        /// <inheritdoc />
        protected override IKauaiBootloader InitBootloader(ProDevicesProvider<IKauaiDevice, IKauaiBootloader> provider, HidDevice device)
        {
            return new KauaiBootloader(device, provider);
        }

        /// <inheritdoc />
        protected override IKauaiDevice InitDevice(ProDevicesProvider<IKauaiDevice, IKauaiBootloader> provider, HidDevice device)
        {
            // Only running devices get the communicator held by the base class; bootloaders are
            // built without it.
            return new KauaiDevice(device, provider, communicator);
        }
        #endregion Methods
    }
}
