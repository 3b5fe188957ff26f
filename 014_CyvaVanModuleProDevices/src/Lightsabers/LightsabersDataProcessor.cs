/*
 * Plugs this device type into the shared pro-device data processor by building every command's
 * output buffer through LightsabersOutputBufferBuilder, which already holds the command code.
 */
using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices.Lightsabers
{
	internal class LightsabersDataProcessor : ProDeviceDataProcessor
    {
        public LightsabersDataProcessor(ProDeviceHidCommunicationHandler hidCommunicationHandler) : base(hidCommunicationHandler)
        {
        }

        protected override ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code) => LightsabersOutputBufferBuilder.CreateOutputBuilderForCommand(code);
    }
}
