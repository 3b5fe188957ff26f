// Stand-in for the machine's HID device list (HidSharp's DeviceList.Local), which finds no devices here:
// it lists the stand-in devices added to it, and tells of a change when a Pro device switches between its
// application and its bootloader. Set it as 017's HidDeviceCachedProvider.DeviceList.
namespace CyvaVan.Stubs.HidDevices
{
    using System.Collections.Generic;
    using System.Linq;
    using HidSharp;

    public class StandInDeviceList : DeviceList
    {
        private readonly List<StandInProDevice> proDevices = new List<StandInProDevice>();

        public override bool AreDriversBeingInstalled
        {
            get { return false; }
        }

        public void Add(StandInProDevice device)
        {
            lock (this.proDevices)
            {
                this.proDevices.Add(device);
            }

            device.Reenumerated += (sender, e) => this.RaiseChanged();
        }

        /// <summary>
        /// A Pro device is listed under its application product id, or under its bootloader product
        /// id while it runs its bootloader.
        /// </summary>
        public override IEnumerable<Device> GetAllDevices()
        {
            lock (this.proDevices)
            {
                return this.proDevices.Select(d => (Device)d.CurrentHidDevice).ToList();
            }
        }
    }
}
