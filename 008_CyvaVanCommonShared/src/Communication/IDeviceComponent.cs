using System.Threading.Tasks;

namespace CyvaVan.Common.Shared.Communication
{
    /// <summary>
    /// A device component reports the data of its devices to the visitor.
    /// </summary>
    public interface IDeviceComponent
    {
        Task Accept(ISensorVisitor visitor);
    }

    /// <summary>
    /// A device component that applies the control data sent to its devices.
    /// </summary>
    public interface IDeviceControl
    {
        Task ProcessControlData(DevicesData.DeviceCommunicationData data);
    }

    /// <summary>
    /// A device component that looks for its devices again when a device arrives.
    /// </summary>
    public interface IDeviceArrivalComponent
    {
        Task OnDeviceArrival();
    }
}
