/*
 * Represents a device named either by the bytes it reports or, if those are empty, by the device
 * registry. Its title is looked up from the registry through the string provider, and its tile
 * order is a fixed offset past a caller's maximum index.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Core.DeviceDefinitions;
using CyvaVan.Core.Services;
using GalaSoft.MvvmLight;

namespace CyvaVan.Core.ViewModels
{
    public class CueDeviceViewModel : DeviceViewModelBase, ICustomDeviceOrderIndex
    {
        /// <summary>
        /// Built from this instance's serial number and a fixed string; it is the key for name,
        /// title and order lookups.
        /// </summary>
        DeviceDistinguishInfo originalDevice;
        int order;

        public CueDeviceViewModel(DeviceInstance instance, IAppCommonServices services, byte[] data) : 
            base(instance, services)
        {
            this.originalDevice = new DeviceDistinguishInfo(this.InstanceKey.SerialNumber, "1b1c");
            // data must not be null, because Length is read directly. An empty array falls back to
            // the registry name.
            if (data.Length == 0)
            {
                this.DeviceName = DeviceNameRegistry.GetDeviceName(this.originalDevice);
            }
            else
            {
                this.DeviceName = ByteDataDeserializer.ConvertStringFromBytes(data);
            }

            // Read once here, so GetOrderIndex always uses the same offset.
            this.order = TilesOrderDefinitions.GetOrderByType(originalDevice);
        }

        public override string Title
        {
            get
            {
                // Uses the registry title for originalDevice and adds no device number, unlike the
                // base getter.
                return this.StringProvider.GetString(DeviceNameRegistry.GetTitle(this.originalDevice));
            }

            set
            {
                // The value reaches the base's key field and raises a change notification, but
                // this getter does not read it.
                base.Title = value;
            }
        }

        public int GetOrderIndex(int maxIndex)
        {
            // For example, maxIndex 10 and order 3 give 13.
            return maxIndex + this.order;
        }
    }
}
