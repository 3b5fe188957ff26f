/*
 * Output buffer builder fixed at 63 bytes, whose static factory returns a new builder with the
 * command code already set.
 */
using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices.Surtur
{
    internal class SurturOutputBufferBuilder : ProDeviceOutputBufferBuilder
    {
        public override int BufferSize
        {
            get { return 63; }
        }

        public static ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code)
        {
            return new SurturOutputBufferBuilder().SetCommandCode(code);
        }
    }
}
