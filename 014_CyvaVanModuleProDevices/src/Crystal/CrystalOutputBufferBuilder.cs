/*
 * Defines the Crystal output buffer size and a shortcut for starting a buffer with a command code.
 */
namespace CyvaVan.Module.ProDevices.Crystal
{
    using Common;

    internal class CrystalOutputBufferBuilder : ProDeviceOutputBufferBuilder
    {
        /// <summary>
        /// Overrides the base size, so every Crystal buffer uses 63.
        /// </summary>
        public override int BufferSize => 63;

        public static ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code)
        {
            return new CrystalOutputBufferBuilder().SetCommandCode(code);
        }
    }
}
