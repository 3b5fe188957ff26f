using CyvaVan.Common.Shared.Communication;

namespace CyvaVan.DeviceCache.Items.Devices
{
    /// <summary>
    /// Behaves exactly like PlatinumDevice; it adds no members of its own, so it only gives this
    /// model a type of its own.
    /// </summary>
    internal class PlatinumSEDevice : PlatinumDevice
    {
        /// <summary>Initializes a new instance of the PlatinumDevice with given id.</summary>
        /// <param name="id">The id.</param>
        /// <param name="communicationProvider">The communication interface provider.</param>
        public PlatinumSEDevice(string id, ICommunicationProvider communicationProvider) 
            : base(id, communicationProvider)
        {
        }
    }
}
