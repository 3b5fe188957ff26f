/*
 * Antigua-specific data processor. It only supplies the output buffer builder for each command
 * code. All command logic stays in the base class.
 */
using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices.Antigua
{
    internal class AntiguaDataProcessor : ProDeviceDataProcessor
    {
        public AntiguaDataProcessor(ProDeviceHidCommunicationHandler hidCommunicationHandler) 
            : base(hidCommunicationHandler)
        { }

        protected override ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code)
        {
            return AntiguaOutputBufferBuilder.CreateOutputBuilderForCommand(code);
        }
    }
}
