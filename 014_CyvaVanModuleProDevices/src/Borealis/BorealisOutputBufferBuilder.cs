/*
 * Fixes Borealis output buffers at 63 bytes and offers a shortcut that starts a builder with a
 * given command code.
 */
using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices.Borealis
{
    class BorealisOutputBufferBuilder : ProDeviceOutputBufferBuilder
    {
        public override int BufferSize => 63;

        public static ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code)
        {
            return new BorealisOutputBufferBuilder().SetCommandCode(code);
        }
    }
}
