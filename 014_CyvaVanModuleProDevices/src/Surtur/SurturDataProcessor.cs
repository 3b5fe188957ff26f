/*
 * Fan device data processor that swaps in Surtur output buffers: each builder made through
 * CreateOutputBuilderForCommand carries the given command code and a 63-byte buffer size.
 */
using CyvaVan.Module.ProDevices.Common;
using CyvaVan.Module.ProDevices.Common.FanDevice;

namespace CyvaVan.Module.ProDevices.Surtur
{
    internal class SurturDataProcessor : ProFanDeviceDataProcessor
    {
        public SurturDataProcessor(ProDeviceHidCommunicationHandler hidCommunicationHandler) : base(hidCommunicationHandler)
        {
        }

        protected override ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code)
        {
            return SurturOutputBufferBuilder.CreateOutputBuilderForCommand(code);
        }
    }
}
