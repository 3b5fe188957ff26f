/*
 * Adds a short pause after every step of the read and write sequences, and always polls the device
 * status whatever the caller asks. A read sends an acknowledged command, waits until the status is
 * no longer BUSY, then reads length bytes from memory. A write sends the command and then polls
 * the status the same way. All the work happens before the method returns, so the returned tasks
 * are already complete.
 */
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Utils;

namespace CyvaVan.Devices.Zalvivo.Core
{
    internal class BarrettSiUSBCommunicationHandle : ZalvivoSiUSBCommunicationHandle
    {
        /// <summary>
        /// The same pause follows every step of both sequences, including the last one.
        /// </summary>
        private const int DefaultFullSequenceDelay = 1;

        public BarrettSiUSBCommunicationHandle(DeviceInstance instance)
            : base(instance)
        {

        }


        /// <summary>
        /// withStatusReading is ignored, so the status poll always runs here.
        /// </summary>
        public override Task<byte[]> ReadData(ZalvivoCommandCode command, int length, bool withStatusReading = false)
        {
            return ReadDataFullSequence(command, length);
        }

        /// <summary>
        /// The order matters: the command must be acknowledged OK before the status poll, and the
        /// poll must finish before the memory read fetches the reply.
        /// </summary>
        private Task<byte[]> ReadDataFullSequence(ZalvivoCommandCode command, int length)
        {
            ZalvivoLowLevel.WriteAndValidate(DeviceHandle, ZalvivoCommandBufferFactory.CreateWriteSMBCommandForReadBuffer(command, length));
            PrecisionDelay.Wait(DefaultFullSequenceDelay);

            ZalvivoLowLevel.WriteWhileBusy(DeviceHandle, ZalvivoCommandBufferFactory.CreateReadSMBCommandBuffer());
            PrecisionDelay.Wait(DefaultFullSequenceDelay);

            var result = ZalvivoLowLevel.WriteAndReceive(DeviceHandle, ZalvivoCommandBufferFactory.CreateReadMemoryBuffer(length));
            PrecisionDelay.Wait(DefaultFullSequenceDelay);

            return Task.FromResult(result);
        }

        /// <summary>
        /// withStatusReading is ignored here as well, and a status other than OK surfaces as a
        /// ZalvivoACKException.
        /// </summary>
        public override Task WriteData(ZalvivoCommandCode command, byte[] data, bool withStatusReading = false)
        {
            WriteDataFullSequence(command, data);

            return CompletedTask.Empty;
        }

        public void WriteDataFullSequence(ZalvivoCommandCode command, byte[] data)
        {
            ZalvivoLowLevel.WriteAndValidate(DeviceHandle, ZalvivoCommandBufferFactory.CreateWriteSMBCommandForWriteBuffer(command, data));
            PrecisionDelay.Wait(DefaultFullSequenceDelay);

            ZalvivoLowLevel.WriteWhileBusy(DeviceHandle, ZalvivoCommandBufferFactory.CreateReadSMBCommandBuffer());
            PrecisionDelay.Wait(DefaultFullSequenceDelay);
        }
    }
}
