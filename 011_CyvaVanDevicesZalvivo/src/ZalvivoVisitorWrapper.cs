/*
 * Passes readings to another visitor while swallowing ZalvivoException and USBDeviceException from
 * its Visit, so one failing forward does not stop the visit; other exceptions still propagate.
 */
namespace CyvaVan.Devices.Zalvivo
{
    using CyvaVan.Common.Shared.Communication;
    using CyvaVan.Common.Shared.DevicesData;
    using SIUSBXpWrapper;
    using CyvaVan.Devices.Zalvivo.Core;
    using CyvaVan.Common.Shared.Settings.CachedSettings;
    internal class ZalvivoVisitorWrapper : ISensorVisitor
    {
        private readonly ISensorVisitor parentVisitor;

        public ZalvivoVisitorWrapper(ISensorVisitor parent)
        {
            this.parentVisitor = parent;
        }

        public void Visit(DeviceCommunicationData[] communicationData)
        {
            try
            {
                this.parentVisitor.Visit(communicationData);
            }
            catch (ZalvivoException)
            {
            }
            catch (USBDeviceException)
            {
            }
         }
        
        /// <summary>
        /// Settings come straight from the wrapped visitor.
        /// </summary>
        public IReadableSettings Settings => parentVisitor.Settings;
    }
}
