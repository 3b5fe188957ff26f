/*
 * Gives the shared PRO data processor Snark buffer builders, each started with the given command
 * code.
 */
using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices.Snark
{
    internal class SnarkDataProcessor : ProDeviceDataProcessor
    {
        public SnarkDataProcessor(ProDeviceHidCommunicationHandler hidCommunicationHandler) : base(
            hidCommunicationHandler)
        {
        }

        protected override ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code) =>
            SnarkOutputBufferBuilder.CreateOutputBuilderForCommand(code);
    }
}
