using CyvaVan.Common.Shared.Communication;

namespace CyvaVan.Module.PlatinumDevices.Common
{
    /// <summary>
    /// What the devices monitor resolves for the Platinum coolers: sensor reads, control data, the
    /// all-fans and all-LEDs overrides, client notifications and device arrival.
    /// </summary>
    public interface IPlatinumDeviceComponent : IDeviceComponent, IDeviceControl, IControlFansComponent, IControlLedComponent, IComponentWithNotifications, IDeviceArrivalComponent
    {
    }
}
