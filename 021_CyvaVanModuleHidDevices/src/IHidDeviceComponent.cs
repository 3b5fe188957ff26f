using CyvaVan.Common.Shared.Communication;

namespace CyvaVan.Module.HidDevices
{
    /// <summary>
    /// The component of the HID families that no other module handles: Coolit coolers and the HX
    /// and Ixsavo power supplies.
    /// </summary>
    public interface IHidDeviceComponent : IDeviceComponent, IDeviceControl, IGroupsControlled
    {
    }
}
