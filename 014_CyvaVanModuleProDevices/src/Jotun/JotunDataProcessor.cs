/*
 * Plugs Jotun's output buffer format into the shared fan device data processing by supplying the
 * command buffer builder.
 */
namespace CyvaVan.Module.ProDevices.Jotun
{
    using Common;
    using Common.FanDevice;

    internal class JotunDataProcessor : ProFanDeviceDataProcessor
    {
        public JotunDataProcessor(ProDeviceHidCommunicationHandler hidCommunicationHandler)
            : base(hidCommunicationHandler)
        {
        }

        protected override ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code)
        {
            // Delegates to JotunOutputBufferBuilder, so buffers created through this override use
            // the Jotun format.
            return JotunOutputBufferBuilder.CreateOutputBuilderForCommand(code);
        }
    }
}
