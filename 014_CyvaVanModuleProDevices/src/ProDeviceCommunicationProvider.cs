/*
 * Adapts a general communication provider for pro devices. Visit data goes straight to Visit. LED
 * color data requires the wrapped provider to also implement ILedColorCommunicationProvider;
 * otherwise the cast throws InvalidCastException.
 */
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices
{
    public class ProDeviceCommunicationProvider : IProDeviceCommunicationProvider
    {
        private readonly ICommunicationProvider commProvider;

        public ProDeviceCommunicationProvider(ICommunicationProvider commProvider)
        {
            this.commProvider = commProvider;
        }

        public void SendLedColorData(DeviceCommunicationData[] data)
        {
            ((ILedColorCommunicationProvider)commProvider).OnLedColor(data);
        }

        public void SendVisitData(DeviceCommunicationData[] data)
        {
            commProvider.Visit(data);
        }
    }
}
