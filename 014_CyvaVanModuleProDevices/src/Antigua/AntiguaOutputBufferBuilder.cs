namespace CyvaVan.Module.ProDevices.Antigua
{
    using CyvaVan.Module.ProDevices.Common;

    /// <summary>
    /// AntiguaOutputBufferBuilder.
    /// </summary>
    internal class AntiguaOutputBufferBuilder : ProDeviceOutputBufferBuilder
    {
        /// <summary>
        /// Gets BufferSize.
        /// </summary>
        public override int BufferSize
        {
            // Every command built for this device must fit in 63 bytes, counting the command code
            // at byte 0.
            get { return 63; }
        }

        /// <summary>
        /// CreateOutputBuilderForCommand.
        /// </summary>
        /// <param name="code"><see cref="byte"/> as code.</param>
        /// <returns><see cref="ProDeviceOutputBufferBuilder"/>.</returns>
        public static ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code)
        {
            // The command code is already in byte 0, so the caller appends any arguments starting
            // at position 1.
            return new AntiguaOutputBufferBuilder().SetCommandCode(code);
        }
    }
}
