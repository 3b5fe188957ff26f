/*
 * Adapts the shared pro-device data processor to Kauai by building every command's output buffer
 * with KauaiOutputBufferBuilder, which reports a buffer size of 63.
 */
namespace CyvaVan.Module.ProDevices.Kauai
{
    using CyvaVan.Module.ProDevices.Common;

    internal class KauaiDataProcessor : ProDeviceDataProcessor
    {
        public KauaiDataProcessor(ProDeviceHidCommunicationHandler hidCommunicationHandler)
             : base(hidCommunicationHandler)
        {
        }

        protected override ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code)
        {
            return KauaiOutputBufferBuilder.CreateOutputBuilderForCommand(code);
        }
    }
}
