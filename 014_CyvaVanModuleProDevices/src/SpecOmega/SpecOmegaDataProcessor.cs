/*
 * Adapts the shared pro-device data processor to SpecOmega by building every outgoing command
 * buffer through SpecOmegaOutputBufferBuilder, which fixes its size.
 */
using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices.SpecOmega
{
    internal class SpecOmegaDataProcessor : ProDeviceDataProcessor
    {
        public SpecOmegaDataProcessor(ProDeviceHidCommunicationHandler hidCommunicationHandler) : base(hidCommunicationHandler)
        {
        }

        protected override ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code)
        {
            return SpecOmegaOutputBufferBuilder.CreateOutputBuilderForCommand(code);
        }       
    }
}
