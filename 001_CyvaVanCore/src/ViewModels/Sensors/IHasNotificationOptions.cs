namespace CyvaVan.Core.ViewModels.Sensors
{
    /// <summary>
    /// Interface for all sensor types that can be notified
    /// </summary>
    public interface IHasNotificationOptions
    {
        /// <summary>
        /// Gets notification data object
        /// </summary>
        NotificationOptionsViewModel NotificationOptions { get; }
    }
}
