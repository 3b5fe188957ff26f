using GalaSoft.MvvmLight.Command;

namespace CyvaVan.Core.ViewModels.Interfaces
{
    /// <summary>
    /// Defines cancelable action.
    /// </summary>
    public interface ICancellable
    {
        /// <summary>
        /// Command for main window to cancel us.
        /// </summary>
        RelayCommand CancelCommand { get; set; }
    }
}
