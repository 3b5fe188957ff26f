/*
 * Gives the shared pro-device data processor its Borealis part: every outgoing command buffer
 * comes from BorealisOutputBufferBuilder.
 */
namespace CyvaVan.Module.ProDevices.Borealis
{
	using CyvaVan.Module.ProDevices.Common;

	internal class BorealisDataProcessor : ProDeviceDataProcessor
	{
		public BorealisDataProcessor(ProDeviceHidCommunicationHandler hidCommunicationHandler)
			: base(hidCommunicationHandler)
		{
		}

		#region BorealisDataProcessor

		protected override ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code)
		{
			return BorealisOutputBufferBuilder.CreateOutputBuilderForCommand(code);
		}

		#endregion
	}
}
