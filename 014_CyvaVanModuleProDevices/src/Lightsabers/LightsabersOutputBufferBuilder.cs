/*
 * A builder with a fixed 63-byte buffer; the factory method returns one that already holds the
 * command code.
 */
using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices.Lightsabers
{
    internal class LightsabersOutputBufferBuilder : ProDeviceOutputBufferBuilder
    {
        public static ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code) => new LightsabersOutputBufferBuilder().SetCommandCode(code);

        public override int BufferSize => 63;
    }
}
