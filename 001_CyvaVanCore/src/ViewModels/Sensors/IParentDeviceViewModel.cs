namespace CyvaVan.Core.ViewModels.Sensors
{
    /// <summary>
    /// Gives a sensor access to the device that owns it.
    /// </summary>
    public interface IParentDeviceViewModel
    {
        /// <summary>
        /// Gets parent device.
        /// </summary>
        DeviceViewModelBase ParentDevice { get; }
    }
}
