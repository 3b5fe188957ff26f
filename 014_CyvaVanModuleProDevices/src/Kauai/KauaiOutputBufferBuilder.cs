namespace CyvaVan.Module.ProDevices.Kauai
{
    using CyvaVan.Module.ProDevices.Common;

    /// <summary>
    /// Builder for output buffer. Output buffer is a command of how to read or write data.
    /// </summary>
    internal class KauaiOutputBufferBuilder : ProDeviceOutputBufferBuilder
    {
        /// <inheritdoc/>
        public override int BufferSize
        {
            // Size in bytes of each command buffer for this controller.
            get { return 63; }
        }

        public static ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code)
        {
            return new KauaiOutputBufferBuilder().SetCommandCode(code);
        }
    }
}
