/*
 * Base class for a USB device that keeps one handle open across calls and finds its enumeration
 * index again by VID, PID and serial whenever it has to open. Write and Read call EnsureOpened,
 * which opens on first use and stores the handle in a SafeFileHandle created with ownership. Close
 * and Dispose dispose that handle. Subclasses can hook Initialize, which runs after each
 * successful open, and can change the read buffer size. There is no guard, retry or restart logic:
 * failures return false or throw USBDeviceOpenException or USBDeviceReadException.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace SIUSBXpWrapper
{
    /// <summary>
    /// Base SILabs USB device. Windows XP supported version!
    /// </summary>
    public class SI_DeviceOld : IDisposable
    {
        #region Inner classes

        /// <summary>
        /// Its attribute has "*" for both ids. GetIndex enumerates this type and uses the position
        /// in that list as the open index; the constructor drops the index it is given.
        /// </summary>
        [MatchDevice("*", "*")]
        internal class AnyDeviceOld : SI_DeviceOld
        {
            public AnyDeviceOld(string name, string vid, string pid, string serial, int index)
                : base(name, vid, pid, serial)
            {
            }
        }
        #endregion

        #region Private fields

        /// <summary>
        /// The device name.
        /// </summary>
        private readonly string deviceName;

        /// <summary>
        /// The device vendor id.
        /// </summary>
        private readonly string deviceVid;

        /// <summary>
        /// The device product id.
        /// </summary>
        private readonly string devicePid;

        /// <summary>
        /// The device serial number.
        /// </summary>
        private readonly string deviceSerial;

        /// <summary>
        /// The device handle.
        /// </summary>
        private SafeFileHandle deviceHandle;

        #endregion

        #region Constructors and destructor

        /// <summary>
        /// Takes no index; the index is looked up each time the device has to be opened.
        /// </summary>
        public SI_DeviceOld(string name, string vid, string pid, string serial)
        {
            deviceName = name;
            deviceVid = vid;
            devicePid = pid;
            deviceSerial = serial;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Null until the first successful open, and again after a successful Close.
        /// </summary>
        protected SafeFileHandle DeviceHandle
        {
            get { return deviceHandle; }
        }

        public string Name
        {
            get { return deviceName; }
        }

        public string Vid
        {
            get { return deviceVid; }
        }

        public string Pid
        {
            get { return devicePid; }
        }

        public string Serial
        {
            get { return deviceSerial; }
        }

        public bool IsOpened()
        {
            // A handle disposed elsewhere counts as not opened, so the next EnsureOpened opens the
            // device again.
            return deviceHandle != null && !deviceHandle.IsInvalid && !deviceHandle.IsClosed;
        }

        /// <summary>
        /// Does nothing when the device is not open; deviceHandle is set to null only if Dispose
        /// returns without throwing.
        /// </summary>
        public void Close()
        {
            if (IsOpened())
            {
                try
                {
                    deviceHandle.Dispose();
                    deviceHandle = null;
                }
                catch (Exception)
                {
                    // No exception handling needed.
                }
            }
        }

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            Close();
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// When no handle is open, the whole device list is enumerated again to find the current
        /// index. A device that is no longer listed raises USBDeviceOpenException with
        /// SI_DEVICE_NOT_FOUND, and a failed SI_Open raises one with its code.
        /// </summary>
        protected void EnsureOpened()
        {
            if (IsOpened())
            {
                return;
            }

            int index = GetIndex();

            if (index < 0)
            {
                throw new USBDeviceOpenException(USBCommandHandler.SI_RETURN_CODE.SI_DEVICE_NOT_FOUND);
            }

            var result = Open(index);
            if (!result.IsSuccess())
            {
                throw new USBDeviceOpenException(result);
            }
        }

        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Null or empty data returns false without opening the device. Otherwise the method opens
        /// on demand, flushes the buffers, and returns true only when every byte was written. The
        /// handle stays open afterwards.
        /// </summary>
        protected virtual bool Write(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }

            EnsureOpened();

            uint bytesWritten = 0;
            USBCommandHandler.SI_FlushBuffers(deviceHandle.DangerousGetHandle(), 1, 1);
            var result = USBCommandHandler.SI_Write((IntPtr)deviceHandle.DangerousGetHandle(), data, (uint)data.Length, ref bytesWritten);

            return result.IsSuccess() && bytesWritten == data.Length;
        }

        /// <summary>
        /// A success status with zero bytes still throws. A shorter reply is trimmed; for example,
        /// 7 bytes read into 512 gives a 7-byte array.
        /// </summary>
        protected byte[] Read()
        {
            EnsureOpened();

            var buffer = PrepareReadBuffer();
            uint bytesRead = 0;
            var result = USBCommandHandler.SI_Read((IntPtr)deviceHandle.DangerousGetHandle(), buffer, (uint)buffer.Length, ref bytesRead);
            if (result.IsSuccess() && bytesRead != 0)
            {
                if (bytesRead != buffer.Length)
                {
                    Array.Resize(ref buffer, (int)bytesRead);
                }

                return buffer;
            }

            throw new USBDeviceReadException(result);
        }

        protected virtual byte[] PrepareReadBuffer()
        {
            return new byte[512];
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns the position of the first device with equal VID, PID and serial in the
        /// AnyDeviceOld enumeration, or -1. Tuple equality compares the strings ordinally and
        /// case-sensitively, and two null serials count as equal.
        /// </summary>
        private int GetIndex()
        {
            var existingDeviceIdentifier = Tuple.Create(Vid, Pid, Serial);

            var deviceIdentifiers = SI_DeviceEnumerator.EnumerateOld<AnyDeviceOld>().Select(d => Tuple.Create(d.Vid, d.Pid, d.Serial));

            int index = 0;
            foreach (var deviceIdentifier in deviceIdentifiers)
            {
                if (existingDeviceIdentifier.Equals(deviceIdentifier))
                {
                    return index;
                }

                ++index;
            }

            return -1;
        }

        /// <summary>
        /// On success, the raw pointer is wrapped in an owning SafeFileHandle and Initialize runs.
        /// On failure, deviceHandle is left unchanged and the code is returned for EnsureOpened to
        /// throw.
        /// </summary>
        private USBCommandHandler.SI_RETURN_CODE Open(int index)
        {
            IntPtr handlePtr = IntPtr.Zero;
            var result = USBCommandHandler.SI_Open((uint)index, ref handlePtr);
            if (result.IsSuccess())
            {
                deviceHandle = new SafeFileHandle(handlePtr, true);
                Initialize();
            }

            return result;
        }

        #endregion
    }
}
