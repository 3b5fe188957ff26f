/*
 * Sets up the shared output report builder for Jotun with a 63-byte buffer, and offers a shortcut
 * that creates a builder with its command code already set.
 */
using CyvaVan.Common;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Module.ProDevices.Common;
using CyvaVan.Module.ProDevices.Common.FanDevice;

namespace CyvaVan.Module.ProDevices.Jotun
{
    internal class JotunOutputBufferBuilder : ProDeviceOutputBufferBuilder
    {
	    public override int BufferSize {
		    get { return 63; }
	    }

	    public static ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code )
        {
            return new JotunOutputBufferBuilder().SetCommandCode( code );
        }
    }
}
