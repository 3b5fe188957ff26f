/*
 * Fixes Barbuda output buffers at 63 bytes and creates builders already set to a given command
 * code.
 */
namespace CyvaVan.Module.ProDevices.Barbuda
{
	using CyvaVan.Module.ProDevices.Common;

	internal class BarbudaOutputBufferBuilder : ProDeviceOutputBufferBuilder
	{
		public override int BufferSize
		{
			get
			{
				return 63;
			}
		}

		public static ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code)
		{
			return new BarbudaOutputBufferBuilder().SetCommandCode(code);
		}
	}
}
