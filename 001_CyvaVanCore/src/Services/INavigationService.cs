using GalaSoft.MvvmLight.Views;
using CyvaVan.Core.ViewModels;

namespace CyvaVan.Core.Services
{
    /// <summary>
    /// Adds access to the current device view model to the MVVM Light navigation service.
    /// </summary>
    public interface INavigationService : GalaSoft.MvvmLight.Views.INavigationService
	{
		/// <summary>
		/// Gets the current device. Returns null if current page is not a device tab
		/// </summary>
		DeviceViewModelBase GetCurrentDeviceViewModel();
	}
}
