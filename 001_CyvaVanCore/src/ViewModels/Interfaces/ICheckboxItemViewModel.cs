namespace CyvaVan.Core.ViewModels.Interfaces
{
    /// <summary>
    /// Interface for child checkbox viewmodels
    /// </summary>
    public interface ICheckboxItemViewModel
    {
        /// <summary>
        /// Indicates if current checkbox item is checkable
        /// </summary>
        bool CanCheck { get; }
    }
}
