/*
 * Opens the USB device on construction, sets the timeouts, buffers and baud rate, then sends the
 * SMB settings. If that exchange throws, the constructor throws
 * ZalvivoNotSupportedDeviceException. Reads and writes send one command that must be acknowledged
 * OK, optionally poll the status until it is not BUSY, and for reads then fetch length bytes from
 * memory. All methods run synchronously and return already completed tasks.
 */
using System.Threading.Tasks;
using SIUSBXpWrapper;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Devices.Zalvivo.Interface;
using CyvaVan.Devices.Zalvivo.Helpers;
using System;

namespace CyvaVan.Devices.Zalvivo.Core
{
    internal class ZalvivoSiUSBCommunicationHandle : SI_DeviceOld, ICommunicationHandle
    {

        /// <summary>
        /// The handle must be open before InitFlexDongle uses it, and the buffers are flushed
        /// before the settings are sent, so the first reply read is the settings reply.
        /// </summary>
        public ZalvivoSiUSBCommunicationHandle(DeviceInstance instance)
            : base("Elmetec AX PSU", instance.DeviceTypeInfo.Vid, instance.DeviceTypeInfo.Pid, instance.SerialNumber)
        {
            EnsureOpened();
            InitFlexDongle();
            if (!TryWriteSMBSettings())
                throw new ZalvivoNotSupportedDeviceException();
        }

        /// <summary>
        /// The command must be acknowledged OK, or a ZalvivoACKException is thrown. The optional
        /// status poll waits out BUSY. The memory read then fetches length bytes.
        /// </summary>
        public virtual Task<byte[]> ReadData(ZalvivoCommandCode command, int length, bool withStatusReading = false)
        {
            ZalvivoLowLevel.WriteAndValidate(DeviceHandle, ZalvivoCommandBufferFactory.CreateWriteSMBCommandForReadBuffer(command, length));

            if (withStatusReading)
                ZalvivoLowLevel.WriteWhileBusy(DeviceHandle, ZalvivoCommandBufferFactory.CreateReadSMBCommandBuffer());

            var result = ZalvivoLowLevel.WriteAndReceive(DeviceHandle, ZalvivoCommandBufferFactory.CreateReadMemoryBuffer(length));

            return Task.FromResult(result);
        }

        /// <summary>
        /// Without status reading, this returns as soon as the command is acknowledged and does not
        /// wait for the device to stop reporting BUSY.
        /// </summary>
        public virtual Task WriteData(ZalvivoCommandCode command, byte[] data, bool withStatusReading = false)
        {
            ZalvivoLowLevel.WriteAndValidate(DeviceHandle, ZalvivoCommandBufferFactory.CreateWriteSMBCommandForWriteBuffer(command, data));

            if (withStatusReading)
                ZalvivoLowLevel.WriteWhileBusy(DeviceHandle, ZalvivoCommandBufferFactory.CreateReadSMBCommandBuffer());

            return CompletedTask.Empty;
        }

        /// <summary>
        /// There is no acknowledgement check here. The reply goes straight to TryParseVersionData,
        /// whose bool result is ignored, so whatever it stores in version is returned.
        /// </summary>
        public Task<string> ReadVersion()
        {
            ZalvivoLowLevel.WriteData(DeviceHandle, ZalvivoCommandBufferFactory.CreateReadVersionBuffer());

            var result = ZalvivoLowLevel.ReceiveData(DeviceHandle);
            string version = null;

            ParsingHelper.TryParseVersionData(result, out version);

            return Task.FromResult(version);
        }

        /// <summary>
        /// The reply is read and discarded to keep requests and replies in step; only an exception
        /// thrown while receiving counts as failure.
        /// </summary>
        private void WriteSMBSettings()
        {
            ZalvivoLowLevel.WriteData(DeviceHandle, ZalvivoCommandBufferFactory.CreateWriteSMBSettingsBuffer());

            ZalvivoLowLevel.ReceiveData(DeviceHandle);
        }

        /// <summary>
        /// Any exception, not only device errors, makes this return false.
        /// </summary>
        private bool TryWriteSMBSettings()
        {
            try
            {
                WriteSMBSettings();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Uses the same settings as ZalvivoLowLevel.InitFlexDongle, applied to this object's
        /// DeviceHandle.
        /// </summary>
        private void InitFlexDongle()
        {
            SIUSBXpWrapper.USBCommandHandler.SI_SetTimeouts(200, 200);
            SIUSBXpWrapper.USBCommandHandler.SI_FlushBuffers(DeviceHandle.DangerousGetHandle(), 1, 1);
            SIUSBXpWrapper.USBCommandHandler.SI_SetBaudRate(DeviceHandle.DangerousGetHandle(), 115200);
        }

    }

}
