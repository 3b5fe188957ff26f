/*
 * Wraps a running Kauai device as a single-channel pro device. The constructor builds its HID
 * handler and data processor, keys it by the device type info and serial, reads its protocol and
 * fixes its model from the machine's BIOS SKU. Its device data is the base class's items followed
 * by one extra item holding that model.
 */
namespace CyvaVan.Module.ProDevices.Kauai
{
    using System.Collections.Generic;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.ProDevices;
    using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
    using CyvaVan.Common.Shared.Communication;
    using CyvaVan.Common.Shared.DataSerialization;
    using CyvaVan.Common.Shared.DataSerialization.ProDevices;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.CachedSettings;
    using CyvaVan.Module.ProDevices.Common;
    using CyvaVan.Module.ProDevices.Common.SingleChannel;
    using HidSharp;

    internal class KauaiDevice : SingleChannelProDevice, IKauaiDevice
    {
        public KauaiModel Model { get; private set; }
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="KauaiDevice" /> class
        /// </summary>
        /// <param name="hidDevice">The hid device.</param>
        internal KauaiDevice(HidDevice hidDevice, IProDevicesProviderBase provider, IProDeviceCommunicationProvider communicator)
            : base(provider, new KauaiDataProcessor(new ProDeviceHidCommunicationHandler(hidDevice)), communicator)
        {
            LedInstanceKey = new DeviceInstance(KauaiDeviceDefinition.DistinguishInfo, Serial);

            ledDataFactory = new DeviceCommunicationDataFactory(LedInstanceKey, ProDevicePathTokenParser.Instance);

            // Must follow the key assignment above, because it reads the key's type info.
            ReadProtocol(LedInstanceKey.DeviceTypeInfo);

            // Read once per device object. Only this constructor assigns the model, and the setter
            // is private.
            Model = KauaiModelHelper.GetModel();
        }

        #endregion Constructors

        protected override IEnumerable<DeviceCommunicationData> GetDeviceData(IGroupsService groupsService)
        {
            foreach (var data in base.GetDeviceData(groupsService))
            {
                yield return data;
            }
            // The model is sent as its byte value, so clients receive the enum's underlying
            // number.
            yield return ledDataFactory.CreateData((byte)Model, ProDeviceSensorType.Model);
        }
    }
}
