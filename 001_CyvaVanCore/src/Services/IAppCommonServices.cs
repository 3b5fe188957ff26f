using CyvaVan.Core.ViewModels;

namespace CyvaVan.Core.Services
{
    /// <summary>
    /// Bundle of shared services passed to view models so they need a single constructor argument.
    /// </summary>
    public interface IAppCommonServices
    {
        /// <summary>
        /// Provides connectivity with the service
        /// </summary>
        IServiceApi DataService { get; }

        /// <summary>
        /// Provides settings of the application
        /// </summary>
        IAppSettings AppSettings { get; }

        /// <summary>
        /// Provides strings
        /// </summary>
        IStringProvider StringProvider { get; }

        /// <summary>
        /// Provides modal dialog services
        /// </summary>
        IModalDialogService DialogService { get; }

        /// <summary>
        /// Provides navigation services
        /// </summary>
        INavigationService Navigation { get; }

        /// <summary>
        /// Registry for chart aggregators that need state updates.
        /// </summary>
        IChartsService ChartsService { get; }

        /// <summary>
        /// Provides logging services
        /// </summary>
        ILoggingService Logging { get; }

        /// <summary>
        /// Helpers for theme, startup and application lifetime.
        /// </summary>
        IUtilService Utils { get; }

        /// <summary>
        /// Provides update device data processing services
        /// </summary>
        DeviceViewModelsPool DevicesPool { get; }
    }
}
