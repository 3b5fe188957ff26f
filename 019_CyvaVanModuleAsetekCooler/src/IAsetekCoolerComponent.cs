using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;

namespace CyvaVan.Module.AsetekCooler
{
    /// <summary>
    /// What the service asks of the Asetek cooler component, its Pro part and its mock alike.
    /// </summary>
    public interface IAsetekCoolerComponent : IDeviceComponent, IDeviceControl, IControlFansComponent, IControlLedComponent, IDeviceArrivalComponent
    {
    }
}
