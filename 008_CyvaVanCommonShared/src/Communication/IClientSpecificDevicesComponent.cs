namespace CyvaVan.Common.Shared.Communication
{
    /// <summary>
    /// A component whose devices are read outside the service process (by the client or by a
    /// helper program) and handed to the service on each pass.
    /// </summary>
    public interface IClientSpecificDevicesComponent : IDeviceComponent
    {
    }
}
