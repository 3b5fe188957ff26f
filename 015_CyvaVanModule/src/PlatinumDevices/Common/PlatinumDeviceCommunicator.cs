/*
 * Forwards device communication data to the communication provider supplied at construction, using
 * that provider as a sensor visitor.
 */
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;

namespace CyvaVan.Module.PlatinumDevices.Common
{
    public class PlatinumDeviceCommunicator : IPlatinumDeviceCommunicator
    {
        #region Attributes

        private readonly ICommunicationProvider commProvider;

        #endregion

        #region Construction

        public PlatinumDeviceCommunicator(ICommunicationProvider commProvider)
        {
            this.commProvider = commProvider;
        }

        #endregion

        #region Public Interface (IPlatinumDeviceCommunicator)

        /// <summary>
        /// commProvider must also implement ISensorVisitor; otherwise the cast throws
        /// InvalidCastException before Visit is reached.
        /// </summary>
        public void SendVisitData(params DeviceCommunicationData[] data)
        {
            ((ISensorVisitor)commProvider).Visit(data);
        }

        #endregion
    }
}
