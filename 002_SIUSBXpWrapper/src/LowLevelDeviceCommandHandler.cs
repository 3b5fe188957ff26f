/*
 * Turns SiUSBXp return codes from USBCommandHandler into USBDeviceException subclasses and wraps
 * raw device handles in SafeHandle. A caller opens a device by index, writes and reads through the
 * returned handle, and closes it with CloseDevice. Helpers read the device count and the VID, PID
 * and description strings for an index.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace SIUSBXpWrapper
{
    public static class LowLevelDeviceCommandHandler
    {
        #region Methods

        public static SafeHandle OpenDevice(int deviceNumber)
        {
            var deviceHandle = IntPtr.Zero;
            var result = USBCommandHandler.SI_Open((uint)deviceNumber, ref deviceHandle);

            if (result.IsError())
            {
                throw new USBDeviceOpenException(result);
            }

            // ownsHandle is true, so a handle disposed or finalized without CloseDevice is
            // released by SafeFileHandle's own CloseHandle instead of SI_Close.
            return new SafeFileHandle(deviceHandle, true);
        }

        public static void WriteData(SafeHandle handle, byte[] data)
        {
            uint bytesReturned = 0;
            var result = USBCommandHandler.SI_Write(handle.DangerousGetHandle(), data, (uint)data.Length, ref bytesReturned, IntPtr.Zero);
            // A short write is treated as a failure even when the code is SI_SUCCESS, and the
            // exception then carries SI_SUCCESS.
            if (result.IsError() || bytesReturned != data.Length)
            {
                throw new USBDeviceWriteException(result);
            }
        }

        public static byte[] ReceiveData(SafeHandle handle)
        {
            // Reads at most 16 bytes per call; the result is cut to bytesReturned, so it can be
            // empty.
            var data = new byte[16];
            uint bytesReturned = 0;
            var result = USBCommandHandler.SI_Read(handle.DangerousGetHandle(), data, 16u, ref bytesReturned, IntPtr.Zero);
            if (result.IsError())
            {
                throw new USBDeviceReadException(result);
            }
            return data.Take((int)bytesReturned).ToArray();
        }

        public static void CloseDevice(SafeHandle handle)
        {
            var result = USBCommandHandler.SI_Close(handle.DangerousGetHandle());
            if (result.IsError())
            {
                throw new USBDeviceCloseException(result);
            }
            // Marks the handle invalid after SI_Close so the SafeHandle does not release it a
            // second time.
            handle.SetHandleAsInvalid();
        }

        public static int GetDevicesCount()
        {
            uint count = 0;
            var result = USBCommandHandler.SI_GetNumDevices(ref count);
            return (int)count;
        }

        /// <summary>
        /// Returns an empty string when the library reports an error for this index.
        /// </summary>
        public static string GetDeviceVID(int deviceNumber)
        {
            return USBCommandHandler.SI_GetVID((uint)deviceNumber);
        }

        public static string GetDevicePID(int deviceNumber)
        {
            return USBCommandHandler.SI_GetPID((uint)deviceNumber);
        }

        public static string GetDeviceName(int deviceNumber)
        {
            return USBCommandHandler.SI_GetDeviceName((uint)deviceNumber);
        }

        #endregion Methods
    }
}
