/*
 * Fan-device data processor for Revenant. Its only change to the base is that each outgoing
 * command is framed by RevenantOutputBufferBuilder and so uses that builder's buffer size.
 */
using CyvaVan.Module.ProDevices.Common;
using CyvaVan.Module.ProDevices.Common.FanDevice;

namespace CyvaVan.Module.ProDevices.Revenant
{
    internal class RevenantDataProcessor : ProFanDeviceDataProcessor
    {
        public RevenantDataProcessor(ProDeviceHidCommunicationHandler hidCommunicationHandler) : base(hidCommunicationHandler)
        {
        }
        protected override ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code)
        {
            return RevenantOutputBufferBuilder.CreateOutputBuilderForCommand(code);
        }
    }
}
