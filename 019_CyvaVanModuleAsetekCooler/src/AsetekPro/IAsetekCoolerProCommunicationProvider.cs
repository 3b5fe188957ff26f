/*
 * One-method contract that takes an array of device communication data records.
 */
using CyvaVan.Common.Shared.DevicesData;

namespace CyvaVan.Module.AsetekCooler.AsetekPro
{
    public interface IAsetekCoolerProCommunicationProvider
    {
        void SendVisitData(DeviceCommunicationData[] data);
    }
}
