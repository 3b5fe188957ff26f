/*
 * Base class for a USB device that opens a fresh handle for every operation, writes one buffer and
 * optionally reads a reply, and then closes the handle again. Each write and write-read runs
 * between the subclass's AquireGuard and ReleaseGuard, opens the device by its stored Index, and
 * reports success or failure to a SI_DeviceRestartHandler shared by all instances with the same
 * VID, PID and serial. When that handler reports a successful device restart after repeated
 * failures, the operation is tried exactly once more; if that also fails, the handler starts its
 * one-hour hold-off. Write failures return false, while write-read failures surface as
 * USBDeviceReadException.
 */
using System;

using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Logger;
using CyvaVan.Common.Shared.Extensions;

using SIUSBXpWrapper;

namespace SiUSBXpWrapper
{
    public abstract class SI_DeviceNative
    {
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

        private readonly ILog logger;

        /// <summary>
        /// Shared per device path, so failure counters, the hold-off and Enabled are common to
        /// every instance that refers to the same device.
        /// </summary>
        private readonly SI_DeviceRestartHandler restartHandler;

        /// <summary>
        /// Position passed to SI_Open; it is used as stored, and InternalOpen rejects only negative
        /// values.
        /// </summary>
        private int index;

        #endregion

        #region Constructors and destructor

        public SI_DeviceNative(string name, string vid, string pid, string serial, int index)
        {
            deviceName = name;
            deviceVid = vid;
            devicePid = pid;
            deviceSerial = serial;
            // Assigned through the property, so an override of OnIndexChanged runs during
            // construction, before logger and restartHandler are set and before the derived
            // constructor body.
            Index = index;

            this.logger = TemplateExt.CreateLogger(this);
            // Get upper-cases Vid, Pid and Serial to build its pool key, so all three must be
            // non-null at this point.
            this.restartHandler = SI_DeviceRestartHandler.Get(this.logger, this);
        }
        #endregion

        #region Public methods

        public string Name => deviceName;

        public string Vid => deviceVid;

        public string Pid => devicePid;

        public string Serial => deviceSerial;

        /// <summary>
        /// Because the handler is shared, changing this affects every instance for the same device
        /// path.
        /// </summary>
        public bool RestartEnabled
        {
            get { return this.restartHandler.Enabled; }
            set { this.restartHandler.Enabled = value; }
        }

        /// <summary>
        /// Gets or sets index of the device.
        /// </summary>
        public int Index
        {
            get => this.index;
            set
            {
                this.index = value;
                OnIndexChanged();
            }
        }

        /// <summary>
        /// Called once around a whole write or write-read, including its retry; ReleaseGuard sits
        /// in a finally block that also covers this call, so it runs even if AquireGuard throws.
        /// </summary>
        protected abstract void AquireGuard();

        protected abstract void ReleaseGuard();

        /// <summary>
        /// Gets value indicating whether to check queue.
        /// </summary>
        protected virtual bool CheckQueue => false;

        #endregion

        #region Protected methods

        /// <summary>
        /// This method will be called after index change
        /// </summary>
        protected virtual void OnIndexChanged()
        {
        }

        /// <summary>
        /// To prepare buffer for read action. Maximum 65,536 bytes on x64 platform when using driver for Windows 7. This is not restricted for XP or Vista.
        /// </summary>
        /// <returns>Buffer in MemoryStatus always should have length greater than 0.</returns>
        protected virtual byte[] PrepareReadBuffer()
        {
            // ReadDevice trims the array to the number of bytes actually received, so this size is
            // only the upper bound for one read.
            return new byte[512];
        }

        /// <summary>
        /// Returns an open handle or IntPtr.Zero. The extra open after a restart does not call
        /// OpenSuccess, so the open counter stays at the 0 that OpenFail set before restarting.
        /// </summary>
        private IntPtr OpenWithRestart()
        {
            var handle = IntPtr.Zero;
            if (this.InternalOpen(ref handle))
            {
                this.restartHandler.OpenSuccess();
                return handle;
            }

            if (this.restartHandler.OpenFail())
            {
                // one last try
                this.WriteLog("Try to open one more time after restart...");
                if (this.InternalOpen(ref handle))
                {
                    this.WriteLog("Additional open: Success!");
                    return handle;
                }

                this.WriteLog("Additional open: Fail!");
                // The retry after a restart failed as well, so this starts the one-hour hold-off
                // unless one is already running.
                this.restartHandler.SetTimeout();
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Opens by index and applies the timeouts. If Initialize throws, the just-opened handle is
        /// closed, false is returned, and handle is left unchanged.
        /// </summary>
        private bool InternalOpen(ref IntPtr handle)
        {
            int index = this.GetIndex();
            if (index < 0)
            {
                this.WriteLog($"Device is absent");
                return false;
            }

            IntPtr p = IntPtr.Zero;
            var result = USBCommandHandler.SI_Open((uint)index, ref p);
            if (result != USBCommandHandler.SI_RETURN_CODE.SI_SUCCESS)
            {
                this.WriteLog("Device can't be open. USBCommandHandler.SI_Open returns false");
                return false;
            }

            try
            {
                this.Initialize(p);
                handle = p;
                return true;
            }
            catch (Exception e)
            {
                this.Close(p);
                this.WriteLog($"Device can't be open. Exception while opening: {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// Succeeds only when SI_Read reports success and at least one byte arrived; for example,
        /// 20 bytes read into the 512-byte buffer gives a 20-byte array. A zero-byte read counts as
        /// a failure even with a success status and throws, so the caller's read-failure counting
        /// sees it.
        /// </summary>
        private byte[] ReadDevice(IntPtr handle)
        {
            var buffer = this.PrepareReadBuffer();
            uint bytesRead = 0;
            var result = USBCommandHandler.SI_Read(handle, buffer, (uint)buffer.Length, ref bytesRead);
            if (result.IsSuccess() && bytesRead != 0)
            {
                if (bytesRead != buffer.Length)
                {
                    Array.Resize(ref buffer, (int)bytesRead);
                }

                return buffer;
            }

            this.WriteLog($"Incorrect read: status = {result}, bytes read = {bytesRead}");

            throw new USBDeviceReadException(result);
        }

        /// <summary>
        /// Null or empty data returns false without opening the device or touching any counter. A
        /// failed open and a failed write each count as one write failure. After
        /// WriteFailsCountLimit failures, a restart is attempted and, if it succeeds, the write is
        /// retried once.
        /// </summary>
        protected bool WriteWithRestart(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }

            try
            {
                this.AquireGuard();

                if (this.InternalWrite(data))
                {
                    this.restartHandler.WriteSuccess();
                    return true;
                }

                if (this.restartHandler.WriteFail())
                {
                    // one last try
                    this.WriteLog("Try to write one more time after restart...");
                    if (this.InternalWrite(data))
                    {
                        this.WriteLog("Additional write: Success!");
                        return true;
                    }

                    this.WriteLog("Additional write: Fail!");
                    this.restartHandler.SetTimeout();
                    return false;
                }

                return false;
            }
            finally
            {
                this.ReleaseGuard();
            }
        }

        /// <summary>
        /// Each write uses its own open and close cycle. Exceptions from the write are logged and
        /// turned into false, and the opened handle is closed in every case.
        /// </summary>
        private bool InternalWrite(byte[] data)
        {
            var handle = OpenWithRestart();
            if (handle != IntPtr.Zero)
            {
                try
                {
                    return this.WriteToDevice(data, handle);
                }
                catch (Exception ex)
                {
                    this.WriteLog($"Exception while writing: {ex.Message}");
                    return false;
                }
                finally
                {
                    this.Close(handle);
                }
            }

            return false;
        }

        private bool WriteToDevice(byte[] data, IntPtr handle)
        {
            uint bytesWritten = 0;
            // Flushes the driver buffers before every write, including the write that precedes a
            // read in InternalWriteAndRead.
            USBCommandHandler.SI_FlushBuffers(handle, 1, 1);

            var result = USBCommandHandler.SI_Write(handle, data, (uint)data.Length, ref bytesWritten);

            // Success needs both a success status and every byte written; for example, writing 8
            // of 10 bytes fails.
            bool status = result.IsSuccess() && bytesWritten == data.Length;

            if (!status)
            {
                this.WriteLog($"Incorrect write: status = {result}, bytes written(bytes to write) = {bytesWritten}({data.Length})");
            }
            else if (this.CheckQueue)
            {
                // With CheckQueue set, a successful write also waits until at least 32 bytes are
                // in the receive queue, polling up to 10 times with a 25 ms sleep between polls.
                TimeSpan delay = TimeSpan.FromMilliseconds(25);
                uint receivedBytes = 0;
                uint queueStatus = 0;
                int iterations = 10;
                while (receivedBytes < 32 && iterations-- > 0)
                {
                    result = USBCommandHandler.SI_CheckRXQueue(handle, ref receivedBytes, ref queueStatus);
                    if (result != USBCommandHandler.SI_RETURN_CODE.SI_SUCCESS)
                    {
                        this.WriteLog(string.Format("Error while writing: SI_CheckRXQueue failed: {0}", result));
                        return false;
                    }

                    if (receivedBytes >= 32)
                    {
                        break;
                    }

                    System.Threading.Thread.Sleep(delay);
                }

                // iterations is decremented before each poll, so 32 bytes found on poll k leave 10
                // - k; only polls 1 to 9 lead to true, and a timeout ends at -1.
                return iterations > 0;
            }

            return status;
        }

        /// <summary>
        /// Runs the byte-level overload and passes the reply to factory; any exception from either
        /// one propagates to the caller.
        /// </summary>
        protected T WriteAndReadWithRestart<T>(byte[] data, Func<byte[], T> factory)
        {
            var buffer = this.WriteAndReadWithRestart(data);
            return factory(buffer);
        }

        /// <summary>
        /// Unlike WriteWithRestart, empty input throws USBDeviceWriteException. A successful
        /// exchange resets both the write and the read counters.
        /// </summary>
        protected byte[] WriteAndReadWithRestart(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                throw new USBDeviceWriteException(USBCommandHandler.SI_RETURN_CODE.SI_INVALID_PARAMETER);
            }

            try
            {
                this.AquireGuard();

                try
                {
                    var buffer = this.InternalWriteAndRead(data);
                    this.restartHandler.WriteSuccess();
                    this.restartHandler.ReadSuccess();
                    return buffer;
                }
                catch (USBDeviceReadException ex)
                {
                    this.WriteLog($"Exception while writing and reading: {ex.Message}");
                    if (this.restartHandler.ReadFail())
                    {
                        // one last try
                        this.WriteLog("Try to read one more time after restart...");
                        try
                        {
                            var buffer = this.InternalWriteAndRead(data);
                            this.WriteLog("Additional write and read: Success!");
                            return buffer;
                        }
                        catch (USBDeviceReadException)
                        {
                            this.WriteLog("Additional write and read: Fail!");
                            this.restartHandler.SetTimeout();
                            throw;
                        }
                    }

                    throw;
                }
            }
            finally
            {
                this.ReleaseGuard();
            }
        }

        /// <summary>
        /// A failed open and a failed write are both reported as USBDeviceReadException with
        /// SI_WRITE_ERROR, so they count toward the read-failure limit. The handle is closed after
        /// the read in all cases.
        /// </summary>
        private byte[] InternalWriteAndRead(byte[] data)
        {
            var handle = OpenWithRestart();
            if (handle != IntPtr.Zero)
            {
                try
                {
                    if (this.WriteToDevice(data, handle))
                    {
                        return this.ReadDevice(handle);
                    }

                    throw new USBDeviceReadException(USBCommandHandler.SI_RETURN_CODE.SI_WRITE_ERROR);
                }
                finally
                {
                    this.Close(handle);
                }
            }

            throw new USBDeviceReadException(USBCommandHandler.SI_RETURN_CODE.SI_WRITE_ERROR);
        }

        /// <summary>
        /// SI_GetTimeouts and SI_SetTimeouts take no handle. The timeouts are set to 500 for read
        /// and write, and the buffers are flushed, only when the current values differ.
        /// </summary>
        private void Initialize(IntPtr handle)
        {
            uint readTimeout = 0;
            uint writeTimeout = 0;
            USBCommandHandler.SI_GetTimeouts(ref readTimeout, ref writeTimeout);
            if (readTimeout != 500u || 
                writeTimeout != 500u)
            {
                USBCommandHandler.SI_SetTimeouts(500u, 500u);
                USBCommandHandler.SI_FlushBuffers(handle, 1, 1);
            }
        }
        /// <summary>
        /// Exceptions from SI_Close are logged and swallowed, so closing in a finally block never
        /// replaces the result or exception already in flight.
        /// </summary>
        private void Close(IntPtr handle)
        {
            try
            {
                USBCommandHandler.SI_Close(handle);
            }
            catch (Exception e)
            {
                this.WriteLog($"Exception while closing: {e.Message}");
            }
        }
        /// <summary>
        /// Returns the stored Index without re-enumerating, unlike SI_DeviceOld, which looks the
        /// device up by VID, PID and serial on each open.
        /// </summary>
        private int GetIndex()
        {
            return this.index;
        }

        /// <summary>
        /// Every message, including the notice that a retry succeeded, is logged at error level.
        /// </summary>
        private void WriteLog(string message)
        {
            this.logger.Error(message);
        }

        #endregion
    }
}
