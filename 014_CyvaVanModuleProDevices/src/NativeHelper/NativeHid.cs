/*
 * Reads string index 4 of a HID device with the Windows HidD_GetIndexedString call and returns it
 * as text. GetProtocol gets the handle through GetHandle; a zero handle, or a call that fails or
 * throws, gives an empty string.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using HidSharp;

namespace CyvaVan.Module.ProDevices.NativeHelper
{
    public static class NativeHid
    {
        public static string GetProtocol(HidStream stream)
        {
            var handle = stream.GetHandle();
            if (handle != IntPtr.Zero && ReadProtocol(handle, out byte[] data))
            {
                // The bytes are decoded as ASCII and every NUL is removed, which also drops the
                // unused tail of the 254-byte buffer.
                return Encoding.ASCII.GetString(data).Replace("\0", "");
            }
            return String.Empty;
        }

        private static bool ReadProtocol(IntPtr handle, out byte[] data)
        {
            data = new byte[254];
            bool result = false;

            try
            {
                result = HidD_GetIndexedString(handle, 4, ref data[0], data.Length);
            }
            catch
            {
                return false;
            }

            return result;
        }

        [DllImport("hid.dll")]
        static extern bool HidD_GetIndexedString(IntPtr hidDeviceObject, int index, ref byte lpReportBuffer, int length);
    }
}
