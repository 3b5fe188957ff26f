/*
 * Gives view models and services one object through which to reach the shared application
 * services. Each property asks the Ninject kernel passed to the constructor for its type at the
 * moment it is read, so nothing is resolved when this object is built. Whether two reads return
 * the same instance depends on how the kernel binds that type.
 */
using CyvaVan.Common.Shared.Logger;
using CyvaVan.Core.Services.Update;
using CyvaVan.Core.ViewModels;
using Ninject;

namespace CyvaVan.Core.Services
{
    public class AppCommonServices : IAppCommonServices
    {
        private IKernel container;

        #region Constructors

        public AppCommonServices(IKernel kernel)
        {
            container = kernel;
        }

        #endregion Constructors

        /// <summary>
        /// Resolution happens on every read, so callers that use a service often can hold the
        /// returned reference. A type with no kernel binding fails at read time, not at
        /// construction.
        /// </summary>
        public IServiceApi DataService
        {
            get { return container.Get<IServiceApi>(); }
        }

        public IAppSettings AppSettings
        {
            get { return container.Get<IAppSettings>(); }
        }

        public IStringProvider StringProvider
        {
            get { return container.Get<IStringProvider>(); }
        }

        public IModalDialogService DialogService
        {
            get { return container.Get<IModalDialogService>(); }
        }

        public INavigationService Navigation
        {
            get { return container.Get<INavigationService>(); }
        }

        public IChartsService ChartsService
        {
            get { return container.Get<IChartsService>(); }
        }

        public ILoggingService Logging
        {
            get { return container.Get<ILoggingService>(); }
        }

        public IUtilService Utils
        {
            get { return container.Get<IUtilService>(); }
        }

        public DeviceViewModelsPool DevicesPool
        {
            get { return container.Get<DeviceViewModelsPool>(); }
        }
    }
}
