/*
 * Lets an implementer read DeviceCommunicationData itself through one Parse call.
 */
using CyvaVan.Common.Shared.DevicesData;

namespace CyvaVan.Core.ViewModels.Sensors
{
    public interface ISelfParseCommunicationData
    {
        void Parse(DeviceCommunicationData data);
    }    
}
