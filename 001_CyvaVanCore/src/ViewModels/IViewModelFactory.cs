using CyvaVan.Common.Shared.DevicesData;

namespace CyvaVan.Core.ViewModels
{
    /// <summary>
    /// Interface for factory for creating device view models
    /// </summary>
    public interface IViewModelFactory
    {
        /// <summary>
        /// Builds the view model matching the given communication data.
        /// </summary>
        DeviceViewModelBase Create(DeviceCommunicationData communicationData);
    }
}
