/*
 * Passes visit data to a communication provider by casting that provider to ISensorVisitor.
 */
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;

namespace CyvaVan.Module.AsetekCooler.AsetekPro
{
    public class AsetekCoolerProCommunicationProvider : IAsetekCoolerProCommunicationProvider
    {
        private readonly ICommunicationProvider commProvider;

        public AsetekCoolerProCommunicationProvider(ICommunicationProvider commProvider)
        {
            this.commProvider = commProvider;
        }

        /// <summary>
        /// If the injected provider does not implement ISensorVisitor, the cast throws
        /// InvalidCastException on every call.
        /// </summary>
        public void SendVisitData(DeviceCommunicationData[] data)
        {
            ((ISensorVisitor)commProvider).Visit(data);
        }
    }
}
