/*
 * Builds outgoing SpecOmega command buffers with a fixed size of 63 bytes, created through one
 * static factory that sets the command code first.
 */
using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices.SpecOmega
{
    internal class SpecOmegaOutputBufferBuilder : ProDeviceOutputBufferBuilder
    {
        public override int BufferSize
        {
            get { return 63; }
        }

        public static ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code)
        {
            return new SpecOmegaOutputBufferBuilder()
                 .SetCommandCode(code);
        }
       
    }
}
