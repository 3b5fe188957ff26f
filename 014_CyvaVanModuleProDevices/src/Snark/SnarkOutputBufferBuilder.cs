using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices.Snark
{
    /// <inheritdoc />
    internal class SnarkOutputBufferBuilder : ProDeviceOutputBufferBuilder
    {
        /// <inheritdoc />
        public override int BufferSize => 63;

        /// <summary>
        ///     Create a new output buffer builder with a command code.
        /// </summary>
        /// <param name="code">The command code to add to the buffer.</param>
        /// <returns>A new output buffer builder. </returns>
        public static ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code)
        {
            // The command code is written as the buffer is created, so callers append only the
            // payload after it.
            return new SnarkOutputBufferBuilder().SetCommandCode(code);
        }
    }
}
