using System;
using System.Linq;
using System.Threading.Tasks;
using CyvaVan.Devices.Zalvivo.Helpers;
using CyvaVan.Devices.Zalvivo.Interface;

namespace CyvaVan.Devices.Zalvivo.Core
{
    /// <summary>
    /// Thin async wrappers over ICommunicationHandle. Write helpers that verify read the same
    /// command back after writing and compare the bytes.
    /// </summary>
    internal static class ZalvivoCommandHandler
    {
        /// <summary>
        /// Delay in milliseconds used by Wait. At 0, Task.Delay returns an already completed task,
        /// so Wait adds no pause until this is raised.
        /// </summary>
        public const int WaitAfterFaultTime = 0;

        /// <summary>
        /// Retry loops throw once the attempt count exceeds this value. Only the first five
        /// attempts can end a loop normally; a sixth attempt still runs but throws even if it
        /// matched.
        /// </summary>
        public const int MaxTriesCount = 5;

        /// <summary>
        ///     Read bytes
        /// </summary>
        /// <param name="handle">Communication handle</param>
        /// <param name="command">Command code</param>
        /// <param name="length">Length</param>
        /// <returns>Bytes</returns>
        public static async Task<byte[]> ReadBytes(ICommunicationHandle handle, ZalvivoCommandCode command,
            int length, bool withStatusReading = false)
        {
            return await ReadData(handle, command, length, withStatusReading);
        }

        /// <summary>
        ///     Read float value
        /// </summary>
        /// <param name="handle">Communication handle</param>
        /// <param name="command">Command code</param>
        /// <returns></returns>
        public static async Task<double> ReadFloatValue(ICommunicationHandle handle, ZalvivoCommandCode command)
        {
            // Linear float values are read as two bytes, so the write and read-back paths must use
            // the same length.
            var bytes = await ReadData(handle, command, 2);
            var value = CyvaVan.Devices.Zalvivo.Helpers.ParsingHelper.ParseLinearFloat(bytes);
            return value;
        }

        /// <summary>
        ///     Write float value
        /// </summary>
        /// <param name="handle">Communication handle</param>
        /// <param name="command">Command code</param>
        /// <param name="value">Value</param>
        /// <returns></returns>
        public static async Task WriteFloatValue(ICommunicationHandle handle, ZalvivoCommandCode command,
            double value)
        {
            var bytesToWrite = ParsingHelper.LinearFloatToBytes(value);
            await WriteData(handle, command, bytesToWrite);
        }

        /// <summary>
        ///     Read string value
        /// </summary>
        /// <param name="handle">Communication handle</param>
        /// <param name="command">Command code</param>
        /// <returns></returns>
        public static async Task<string> ReadStringValue(ICommunicationHandle handle, ZalvivoCommandCode command)
        {
            // String values are read as a fixed seven bytes. ParsingHelper.ParseString decides how
            // those bytes become text.
            var bytes = await ReadData(handle, command, 7);
            var value = CyvaVan.Devices.Zalvivo.Helpers.ParsingHelper.ParseString(bytes);
            return value;
        }

        /// <summary>
        ///     Read byte value
        /// </summary>
        /// <param name="handle">Communication handle</param>
        /// <param name="command">Command code</param>
        /// <returns></returns>
        public static async Task<byte> ReadByteValue(ICommunicationHandle handle, ZalvivoCommandCode command)
        {
            var bytes = await ReadData(handle, command, 1);
            // Indexing throws IndexOutOfRangeException if the handle returns an empty buffer.
            var value = bytes[0];
            return value;
        }

        /// <summary>
        ///     Set device output page
        /// </summary>
        /// <param name="handle">Communication handle</param>
        /// <param name="page">Page index</param>
        /// <returns></returns>
        public static async Task SetPage(ICommunicationHandle handle, ZalvivoOutPage page)
        {
            // The page is written and read back, because later reads depend on the page the device
            // has actually selected.
            await WriteDataUntilSuccess(handle, ZalvivoCommandCode.PAGE, new[] {page.ToByte()});
        }

        /// <summary>
        ///     Set device output 12V index
        /// </summary>
        /// <param name="handle">Communication handle</param>
        /// <param name="index">Index</param>
        /// <returns></returns>
        public static async Task SetOutput12VIndex(ICommunicationHandle handle, ZalvivoOutput12VIndex index)
        {
            // Same verified write as SetPage, because per-rail readings depend on the selected 12V
            // index.
            await WriteDataUntilSuccess(handle, ZalvivoCommandCode.MFR_12VMON_INDEX, new[] {index.ToByte()});
        }

        /// <summary>
        ///     Write verify byte
        /// </summary>
        /// <param name="handle">Communication handle</param>
        /// <param name="command">Command code</param>
        /// <param name="value">Value</param>
        /// <returns></returns>
        public static async Task WriteVerifyByteValue(ICommunicationHandle handle, ZalvivoCommandCode command,
            byte value)
        {
            await WriteDataUntilSuccess(handle, command, new[] {value});
        }

        /// <summary>
        ///     Write output 12V overcurrent fault value
        /// </summary>
        /// <param name="handle">Communication handle</param>
        /// <param name="command">Command code</param>
        /// <param name="value">Value</param>
        /// <returns></returns>
        public static async Task WriteOutput12VOverCurrentFaultValue(ICommunicationHandle handle,
            ZalvivoCommandCode command, double value)
        {
            var bytesToWrite = ParsingHelper.LinearFloatToBytes(value);
            // The device may answer the read-back with this fixed fault pattern instead of the
            // written value. That is accepted as a completed write.
            var faultReadBuffer = ZalvivoCommandBufferFactory.CreateWriteOutput12VOverCurrentLimitFaultBuffer();

            var isSetAsExpected = false;
            var triesCount = 0;
            while (!isSetAsExpected)
            {
                // Each attempt rewrites the value before reading it back, so a failed attempt is
                // fully retried rather than only re-read.
                await WriteData(handle, command, bytesToWrite);
                await Wait();
                var currentLimitBuffer =
                    await ReadData(handle, command, bytesToWrite.Length);
                // The values are compared as floats, not bytes, so a device that stores the limit
                // in another encoding of the same value still counts as set.
                isSetAsExpected = ParsingHelper.FloatEqual(currentLimitBuffer, bytesToWrite) ||
                                  currentLimitBuffer.SequenceEqual(faultReadBuffer);

                triesCount++;
                if (triesCount > MaxTriesCount)
                {
                    throw new FlextronicsMaxTriesCountExceeded();
                }
            }
        }

        /// <summary>
        ///     Read output 12V overcurrent fault value
        /// </summary>
        /// <param name="handle">Communication handle</param>
        /// <param name="command">Command code</param>
        /// <returns></returns>
        public static async Task<double> ReadOutput12VOverCurrentFaultValue(ICommunicationHandle handle,
            ZalvivoCommandCode command)
        {
            // The same fault pattern that a write accepts is treated here as "not yet valid", and
            // the read is repeated.
            var faultReadBuffer = ZalvivoCommandBufferFactory.CreateWriteOutput12VOverCurrentLimitFaultBuffer();
            var isInFaultState = false;
            byte[] buffer = null;
            var triesCount = 0;
            // The loop ends once the read differs from the fault pattern. The flag's name does not
            // change this condition.
            while (!isInFaultState)
            {
                buffer = await ReadData(handle, command, 2);
                await Wait();
                // True means a real limit value has been read. The fault pattern keeps the loop
                // going.
                isInFaultState = !buffer.SequenceEqual(faultReadBuffer);
                triesCount++;
                if (triesCount > MaxTriesCount)
                {
                    throw new FlextronicsMaxTriesCountExceeded();
                }
            }

            // Runs only when the buffer differs from the fault pattern, so the fault bytes are
            // never parsed as a limit.
            var value = CyvaVan.Devices.Zalvivo.Helpers.ParsingHelper.ParseLinearFloat(buffer);
            return value;
        }

        /// <summary>
        ///     Read data from device
        /// </summary>
        /// <param name="handle">Communication handle</param>
        /// <param name="command">Command code</param>
        /// <param name="length">Length</param>
        /// <returns>Response</returns>
        public static async Task<byte[]> ReadData(ICommunicationHandle handle, ZalvivoCommandCode command,
            int length, bool withStatusReading = false)
        {
            var result = await handle.ReadData(command, length, withStatusReading);
            return result;
        }

        /// <summary>
        ///     Write data to device
        /// </summary>
        /// <param name="handle">Communication handle</param>
        /// <param name="command">Command code</param>
        /// <param name="data">Data buffer</param>
        /// <returns></returns>
        public static async Task WriteData(ICommunicationHandle handle, ZalvivoCommandCode command, byte[] data,
            bool withStatusReading = false)
        {
            await handle.WriteData(command, data, withStatusReading);
        }

        /// <summary>
        ///     Write until result is ok
        /// </summary>
        /// <param name="handle">Communication handle</param>
        /// <param name="command">Command</param>
        /// <param name="data">Data</param>
        /// <returns></returns>
        public static async Task<bool> WriteDataUntilSuccess(ICommunicationHandle handle,
            ZalvivoCommandCode command, byte[] data)
        {
            var isWriteOk = false;
            var triesCount = 0;

            // Exact byte equality with the written data counts as success; any other read-back
            // causes a rewrite.
            while (!isWriteOk)
            {
                // Status reading is turned off for both the write and the read-back, so the
                // comparison sees only the payload bytes.
                await WriteData(handle, command, data, withStatusReading: false);
                var readData = await ReadData(handle, command, data.Length, withStatusReading: false);
                isWriteOk = readData.SequenceEqual(data);

                triesCount++;
                if (triesCount > MaxTriesCount)
                {
                    throw new FlextronicsMaxTriesCountExceeded();
                }
            }

            // This is always true when reached, because failure is reported by throwing, not by
            // returning false.
            return isWriteOk;
        }

        /// <summary>
        ///     Read device version
        /// </summary>
        /// <param name="handle">Communication handle</param>
        /// <returns></returns>
        public static async Task<string> ReadVersion(ICommunicationHandle handle)
        {
            var buffer = await ReadData(handle, ZalvivoCommandCode.READ_MFR_REVISION, 3);
            // The three revision bytes are formatted as decimal numbers; for example, bytes 1, 4,
            // 12 give "1.4.12".
            var result = string.Format($"{buffer[0]}.{buffer[1]}.{buffer[2]}");
            return result;
        }

        /// <summary>
        ///     Wait
        /// </summary>
        /// <returns></returns>
        public static async Task Wait()
        {
            await Task.Delay(WaitAfterFaultTime);
        }
    }
}
