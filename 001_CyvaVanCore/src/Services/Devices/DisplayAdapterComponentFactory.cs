/*
 * Creates the display adapter component that the device monitoring service visits. CreateAmdDevice
 * returns a new AmdDisplayAdapterComponent on each call.
 */
using CyvaVan.Module.DisplayAdapter;
using CyvaVan.Module.DisplayAdapter.Amd;

namespace CyvaVan.Core.Services.Devices
{
    public class DisplayAdapterComponentFactory
    {
        private readonly bool isCreateMockDevices;

        public DisplayAdapterComponentFactory(bool isTestMode)
        {
            isCreateMockDevices = isTestMode;
        }

        internal IDisplayAdapterComponent CreateAmdDevice()
        {
            return new AmdDisplayAdapterComponent();
        }
    }
}
