/*
 * Frames the traffic to and from the device: outgoing buffers are encoded before they are written,
 * and replies are checked for an error and then decoded. The combined helpers pair each write with
 * exactly one reply read, which keeps requests and replies in step. WriteAndValidate checks the
 * acknowledgement once, WriteWhileBusy resends while the device answers BUSY, and WriteAndReceive
 * returns the reply payload.
 */
using System.Runtime.InteropServices;

using SIUSBXpWrapper;
using CyvaVan.Devices.Zalvivo.Helpers;

namespace CyvaVan.Devices.Zalvivo.Core
{
    internal static class ZalvivoLowLevel
    {
        public static void WriteData(SafeHandle handle, byte[] data)
        {
            var encodedData = EncodingHelper.EncodeData(data);

            LowLevelDeviceCommandHandler.WriteData(handle, encodedData);
        }

        /// <summary>
        /// Throws ZalvivoDataReadException when EncodingHelper flags the reply, so callers only
        /// ever see decoded data.
        /// </summary>
        public static byte[] ReceiveData(SafeHandle handle)
        {
            var receivedData = LowLevelDeviceCommandHandler.ReceiveData(handle);

            if (EncodingHelper.HasError(receivedData))
                throw new ZalvivoDataReadException();

            return EncodingHelper.DecodeData(receivedData);
        }

        public static ZalvivoACKStatus ReceiveACKStatus(SafeHandle handle)
        {
            var data = ReceiveData(handle);

            return ParsingHelper.ParseACKData(data);
        }

        /// <summary>
        /// Returns true only for OK; BUSY and FAIL both give false.
        /// </summary>
        public static bool ReceiveCheckACKStatus(SafeHandle handle)
        {
            return ReceiveACKStatus(handle) == ZalvivoACKStatus.OK;
        }

        public static void WriteAndValidate(SafeHandle handle, byte[] buffer)
        {
            WriteData(handle, buffer);

            var status = ReceiveACKStatus(handle);

            if (status != ZalvivoACKStatus.OK)
                throw new ZalvivoACKException(status);
        }

        /// <summary>
        /// Sends the whole buffer again each time the reply is BUSY and stops at the first other
        /// status. That status must be OK, or the method throws.
        /// </summary>
        public static void WriteWhileBusy(SafeHandle handle, byte[] buffer)
        {
            var status = ZalvivoACKStatus.FAIL;

            do
            {
                WriteData(handle, buffer);
            }
            while ((status = ReceiveACKStatus(handle)) == ZalvivoACKStatus.BUSY);

            if (status != ZalvivoACKStatus.OK)
                throw new ZalvivoACKException(status);
        }

        /// <summary>
        /// No acknowledgement check is done here; the reply is the payload itself.
        /// </summary>
        public static byte[] WriteAndReceive(SafeHandle handle, byte[] buffer)
        {
            WriteData(handle, buffer);

            return ReceiveData(handle);
        }


        /// <summary>
        /// Same settings as the InitFlexDongle method of ZalvivoSiUSBCommunicationHandle.
        /// </summary>
        public static void InitFlexDongle(SafeHandle handle)
        {

            // SI_SetTimeouts takes no device handle. Flushing both buffers drops stale bytes, so
            // the next reply read belongs to the next command.
            SIUSBXpWrapper.USBCommandHandler.SI_SetTimeouts(200, 200);
            SIUSBXpWrapper.USBCommandHandler.SI_FlushBuffers(handle.DangerousGetHandle(), 1, 1);
            SIUSBXpWrapper.USBCommandHandler.SI_SetBaudRate(handle.DangerousGetHandle(), 115200);
        }
    }
}
