/*
 * Exchanges reports with one HID device, opening its stream only on first use with 500 ms read and
 * write timeouts. Each public write or write-then-read holds a guard built from the device path
 * for the whole exchange and releases it in a finally block. Any stream failure closes the stream
 * and is rethrown as a ProDeviceException with the message "No response", so the next call reopens
 * the stream. A reply whose status is not STATUS_OK raises a ProDeviceStatusCodeException.
 */
using System;
using System.Linq;
using CyvaVan.Common;
using CyvaVan.Module.ProDevices.Common.Exceptions;
using CyvaVan.Module.ProDevices.NativeHelper;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Common
{
    internal class ProDeviceHidCommunicationHandler : IDisposable
    {
        public ProDeviceHidCommunicationHandler(HidDevice hidDevice)
        {
            this.hidDevice = hidDevice;
            guardWrapper = new OnlyDeviceGuardWrapper(hidDevice.DevicePath);
        }

        public HidDevice HidDevice => hidDevice;

        #region Write|Read data

        public void WriteOnly(ProDeviceOutputBufferBuilder builder)
        {
            try
            {
                guardWrapper.Wait();
                WriteOutputBufferBuilderData(builder);
            }
            finally
            {
                guardWrapper.Release();
            }
        }

        public ProDeviceBufferDataBase WriteAndRead(ProDeviceOutputBufferBuilder builder)
        {
            try
            {
                guardWrapper.Wait();
                WriteOutputBufferBuilderData(builder);

                var inputData = ReadInputBufferData();
                var status = inputData.GetReportStatus();
                // Any status other than STATUS_OK becomes an exception. The guard is still
                // released.
                if (status != ProDeviceOutputReportStatus.STATUS_OK)
                {
                    throw new ProDeviceStatusCodeException(status);
                }

                return inputData;
            }
            finally
            {
                guardWrapper.Release();
            }
        }

        #endregion Write|Read data

        /// <summary>
        /// The buffer is sized to the device's maximum output report length, and the payload starts
        /// at index 1, which leaves byte 0 as zero. For example, with a 64-byte report, a 63-byte
        /// Borealis payload fills bytes 1 through 63. A longer payload makes Array.Copy throw,
        /// which closes the stream. When the reported length is zero, nothing is written and no
        /// error is raised.
        /// </summary>
        private void WriteOutputBufferBuilderData(ProDeviceOutputBufferBuilder builder)
        {
            EnsureOpened();
            try
            {
                if (hidDevice.MaxOutputReportLength > 0)
                {
                    var data = builder.BufferData;
                    var buffer = new byte[hidDevice.MaxOutputReportLength];
                    Array.Copy(data, 0, buffer, 1, data.Length);

                    hidStream.Write(buffer);
                }
            }
            catch (Exception ex)
            {
                Close();
                throw new ProDeviceException("No response", ex);
            }
        }

        private ProDeviceBufferDataBase ReadInputBufferData()
        {
            EnsureOpened();
            try
            {
                var data = hidStream.Read();
                // The first byte of the reply is dropped, mirroring the leading byte added on
                // write.
                return new ProDeviceBufferDataBase(data.Skip(1).ToArray());
            }
            catch (Exception ex)
            {
                Close();
                throw new ProDeviceException("No response", ex);
            }
        }

        /// <summary>
        /// Opens the stream if needed and asks NativeHid for the protocol string.
        /// </summary>
        public string ReadProtocol()
        {
            EnsureOpened();
            return NativeHid.GetProtocol(hidStream);
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Close can be called repeatedly, and setting the field to null is what makes EnsureOpened
        /// reopen the stream later.
        /// </summary>
        public void Close()
        {
            if (hidStream != null)
            {
                hidStream.Close();
                hidStream.Dispose();
                hidStream = null;
            }
        }

        protected void EnsureOpened()
        {
            if (hidStream == null)
            {
                hidStream = hidDevice.Open();
                // HidStream timeouts are in milliseconds.
                hidStream.WriteTimeout = 500;
                hidStream.ReadTimeout = 500;
            }
        }

        private readonly OnlyDeviceGuardWrapper guardWrapper;
        protected readonly HidDevice hidDevice;
        protected HidStream hidStream;
    }
}
