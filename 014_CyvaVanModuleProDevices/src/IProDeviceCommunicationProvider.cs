/*
 * Outbound channel for arrays of device data: one call for LED colour data, one for visit data.
 */
using CyvaVan.Common.Shared.DevicesData;

namespace CyvaVan.Module.ProDevices
{
    public interface IProDeviceCommunicationProvider
    {
        void SendLedColorData(DeviceCommunicationData[] data);
        void SendVisitData(DeviceCommunicationData[] data);
    }
}
