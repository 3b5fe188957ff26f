// Stand-in for the vendor SimpleIO library (SimpleIO.dll), which 015's
// PlatinumDeviceHidCommunicationHandler.RebootEFM8WithSimpleIO uses to send the EFM8 reboot
// request straight to the USB bridge when the HID write fails. Only the members 015 calls exist.
// It reaches the device the way the module does, through the HID device list of 017, so a
// stand-in cooler on that list gets the request; with no such device Open returns false, as the
// real library does when nothing is attached. Compiled into 015 (see its project file).
using System;
using System.Linq;
using CyvaVan.Module.Common.HID;
using HidSharp;

namespace CyvaVan.Module.PlatinumDevices.Common.EMF8Reboot.SimpleIO
{
    internal static class SimpleIO
    {
        private const int VendorId = 0x1b1c;

        private static HidStream stream;

        /// <summary>
        /// Opens the index-th attached device with this product id.
        /// </summary>
        public static bool Open(ushort pid, int index)
        {
            Close();
            var device = HidDeviceCachedProvider.GetDevices(VendorId, pid).Skip(index).FirstOrDefault();
            if (device == null)
            {
                return false;
            }

            stream = device.Open();
            return true;
        }

        public static void Close()
        {
            if (stream != null)
            {
                stream.Dispose();
                stream = null;
            }
        }

        public static class USB
        {
            /// <summary>
            /// Sends a bridge command (its bytes without the HID report id) to the open device.
            /// </summary>
            public static void Write(byte[] data)
            {
                if (stream == null)
                {
                    throw new InvalidOperationException("SimpleIO: no device is open.");
                }

                var report = new byte[data.Length + 1];
                Buffer.BlockCopy(data, 0, report, 1, data.Length);
                stream.Write(report);
            }
        }
    }
}
