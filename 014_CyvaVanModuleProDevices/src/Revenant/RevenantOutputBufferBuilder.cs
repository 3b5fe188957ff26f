/*
 * Output buffer builder for Revenant commands with a 63-byte buffer. The static helper creates one
 * and sets the command code.
 */
using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices.Revenant
{
    internal class RevenantOutputBufferBuilder : ProDeviceOutputBufferBuilder
    {
        public override int BufferSize { get { return 63; } }
        public static ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code)
        {
            return new RevenantOutputBufferBuilder().SetCommandCode(code);
        }
    }
}
