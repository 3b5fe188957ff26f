/*
 * Sends one or more communication data items, passed as params.
 */
using CyvaVan.Common.Shared.DevicesData;

namespace CyvaVan.Module.PlatinumDevices.Common
{
    public interface IPlatinumDeviceCommunicator
    {
        void SendVisitData(params DeviceCommunicationData[] data);
    }
}
