namespace CyvaVan.Core.ViewModels.Interfaces
{
    /// <summary>
    /// Interface for classes that needs to be checked before using them
    /// Indicates that shouldnt be shown, because available channel
    /// count is exceeded
    /// </summary>
    public interface IVisible
    {
        /// <summary>
        /// Indicator that shows that viewmodel should be shown
        /// </summary>
        bool IsVisible { get; }
    }
}
