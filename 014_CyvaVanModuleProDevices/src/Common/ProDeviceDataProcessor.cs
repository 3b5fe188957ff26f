/*
 * Implements the device read and write commands on top of a HID communication handler. Each public
 * method asks the subclass for an output buffer builder for a one-byte command code. It adds any
 * arguments through the builder's fluent setters, sends it with WriteAndRead, and reads the
 * answer, if needed, from the returned buffer. A commands cache looked up by device path is
 * consulted before brightness and port type writes, and the write is skipped when the cache
 * refuses it. Dispose releases the handler and then clears that cache.
 */
using CyvaVan.Module.ProDevices.Common.CommandsCache;

using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;

using HidSharp;

namespace CyvaVan.Module.ProDevices.Common
{
    internal abstract class ProDeviceDataProcessor : IProDeviceDataReader, IProDeviceDataWriter
    {
        protected readonly ProDeviceHidCommunicationHandler hidCommunicationHandler;
        protected readonly ProDeviceCommandsCache commandsCache;

        public HidDevice HidDevice
        {
            get { return hidCommunicationHandler.HidDevice; }
        }

        protected ProDeviceDataProcessor(ProDeviceHidCommunicationHandler hidCommunicationHandler)
        {
            this.hidCommunicationHandler = hidCommunicationHandler;

            // The cache comes from a pool keyed by the device's path rather than being created per
            // processor.
            commandsCache = ProDeviceCommandsCachePool.GetCache(hidCommunicationHandler.HidDevice.DevicePath);
        }

        public void Close()
        {
            hidCommunicationHandler.Close();
        }

        public void Dispose()
        {
            hidCommunicationHandler.Dispose();

            // Clearing after the handler is disposed means a later processor for the same path
            // starts with an empty cache.
            commandsCache.Clear();
        }

        // Reading functions

        protected abstract ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code);

        public string ReadProtocol()
        {
            return hidCommunicationHandler.ReadProtocol();
        }

        public string ReadFirmwareVersion()
        {
            // Command 0x02 answers with a three-part version. Command 0x06 answers with a two-part
            // one.
            return WriteAndRead(CreateOutputBuilderForCommand(0x02)).GetThreePositionVersion().ToString();
        }

        public string ReadBootloaderVersion()
        {
            return WriteAndRead(CreateOutputBuilderForCommand(0x06)).GetTwoPositionVersion().ToString();
        }

        public uint ReadDeviceId()
        {
            return WriteAndRead(CreateOutputBuilderForCommand(0x03)).GetDeviceId();
        }

        // Writing functions
        public void WriteDeviceId(uint value)
        {
            // The reply to 0x04 is read but not inspected. Here WriteAndRead only waits for the
            // exchange to finish.
            WriteAndRead(CreateOutputBuilderForCommand(0x04).SetDeviceId(value));
        }

        public void EnterBootloader()
        {
            WriteAndRead(CreateOutputBuilderForCommand(0x05));
        }

        public void WriteTestFlag(bool value)
        {
            // The flag is sent as a single byte, 1 for true and 0 for false.
            WriteAndRead(CreateOutputBuilderForCommand(0x07).SetValue((byte)(value ? 1 : 0)));
        }

        //// LED

        public ProDeviceLedStripStateCode[] ReadLedStripState()
        {
            return WriteAndRead(CreateOutputBuilderForCommand(0x30)).GetLedStripMask();
        }

        public void WriteLedColorValue(ProDeviceLedStripIndexType stripIndex, byte ledIndex, RgbColor color)
        {
            WriteLedRGBValue(stripIndex, ledIndex, color.Red, color.Green, color.Blue);
        }

        public void WriteLedRGBValue(ProDeviceLedStripIndexType stripIndex, byte ledIndex, byte r, byte g, byte b)
        {
            // Arguments are appended in a fixed order: strip index, LED index, then the three
            // color bytes.
            WriteAndRead(CreateOutputBuilderForCommand(0x31)
                .SetLedStripeIndex(stripIndex)
                .SetValue(ledIndex)
                .SetRGBColor(r, g, b));
        }

        public void WriteLedSequenceColor(ProDeviceLedStripIndexType stripIndex, ProDeviceLedCommand command)
        {
            WriteAndRead(CreateOutputBuilderForCommand(0x32)
                .SetLedStripeIndex(stripIndex)
                .SetLedSequence(command));
        }

        public void WriteLedTrigger(ProDeviceLedStripIndexType index)
        {
            WriteAndRead(CreateOutputBuilderForCommand(0x33).SetLedStripeIndex(index));
        }

        public void WriteLedTriggerAll()
        {
            // This uses the same 0x33 command as WriteLedTrigger, but sets the value 0xFF instead
            // of a strip index.
            WriteAndRead(CreateOutputBuilderForCommand(0x33).SetValue(0xFF));
        }

        public void WriteLedClear(ProDeviceLedStripIndexType index)
        {
            WriteAndRead(CreateOutputBuilderForCommand(0x34).SetLedStripeIndex(index));
        }

        public byte WriteLedGroupSet(ProDeviceLedStripIndexType index, ProDeviceGroupLedCommand command)
        {
            // Unlike the other LED writes, this one returns data: the group index read from the
            // reply.
            return WriteAndRead(CreateOutputBuilderForCommand(0x35)
                .SetLedStripeIndex(index)
                .SetGroupLed(command))
                .GetGroupIndex();
        }

        public void WriteLedExternalTemperature(ProDeviceLedStripIndexType index, byte groupIndex, double value)
        {
            // The group index is the value returned earlier by WriteLedGroupSet for this strip.
            WriteAndRead(CreateOutputBuilderForCommand(0x36)
                          .SetLedStripeIndex(index)
                          .SetValue(groupIndex)
                          .SetExternalTemperature(value));
        }

        public void WriteLedGroupsClear(ProDeviceLedStripIndexType index)
        {
            WriteAndRead(CreateOutputBuilderForCommand(0x37).SetLedStripeIndex(index));
        }

        public void WriteLedMode(ProDeviceLedStripIndexType index, ProDeviceLedMode mode)
        {
            WriteAndRead(CreateOutputBuilderForCommand(0x38).SetLedStripeIndex(index).SetValue((byte)mode));
        }

        // Device Settings
        public void WriteLedBrightness(ProDeviceLedStripIndexType index, byte value)
        {
            // When the cache refuses the value, nothing is sent and the method returns silently.
            if (commandsCache.CanSetBrightness(index, value))
            {
                WriteAndRead(CreateOutputBuilderForCommand(0x39).SetLedStripeIndex(index).SetValue(value));
            }
        }

        public void WriteLedCount(ProDeviceLedStripIndexType index, byte value)
        {
            WriteAndRead(CreateOutputBuilderForCommand(0x3A).SetLedStripeIndex(index).SetValue(value));
        }

        public void WritePortType(ProDeviceLedStripIndexType index, LedStripMode mode)
        {
            // The cache is consulted before the NoLed test, so it is asked even for NoLed, which
            // is never written.
            if (commandsCache.CanSetPortType(index, mode) && mode != LedStripMode.NoLed)
            {
                // LedCluster maps to port type 2 and every other non-NoLed mode maps to 1.
                var portTypeValue = mode == LedStripMode.LedCluster ? (byte)2 : (byte)1;
                WriteAndRead(CreateOutputBuilderForCommand(0x3B).SetLedStripeIndex(index).SetValue(portTypeValue));
            }
        }

        // LED Autodetection
        public void StartLedAutodetection(ProDeviceLedStripIndexType index)
        {
            // This only starts detection. Results are fetched separately with command 0x3D.
            WriteAndRead(CreateOutputBuilderForCommand(0x3C).SetLedStripeIndex(index));
        }

        public byte ReadLedAutodetectionResults(ProDeviceLedStripIndexType index)
        {
            // The detection result is the byte at offset 1 of the reply buffer.
            return WriteAndRead(CreateOutputBuilderForCommand(0x3D).SetLedStripeIndex(index)).GetByte(1);
        }

        protected void WriteOnly(ProDeviceOutputBufferBuilder builder)
        {
            // Sends the command without waiting for a reply buffer.
            hidCommunicationHandler.WriteOnly(builder);
        }

        public ProDeviceBufferDataBase WriteAndRead(ProDeviceOutputBufferBuilder builder)
        {
            // Every public command in this class goes through this single exchange with the
            // handler.
            return hidCommunicationHandler.WriteAndRead(builder);
        }
    }
}
