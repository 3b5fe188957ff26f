namespace CyvaVan.Module.ProDevices
{
    using CyvaVan.Common.Shared.Communication;

    /// <summary>
    /// The Pro devices module as the devices monitor sees it: it reads, controls, updates and
    /// presets every Pro device family.
    /// </summary>
    public interface IProDevicesComponent :
        IDeviceComponent,
        IDeviceControl,
        IFirmwareUpdateComponent,
        IControlFansComponent,
        IRestoreControlFansComponent,
        IControlLedComponent,
        IGroupsControlled,
        IPresetable,
        IDeviceArrivalComponent
    {
    }
}
