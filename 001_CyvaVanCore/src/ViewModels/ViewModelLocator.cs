/*
 * Serves application view models and services from a Ninject kernel owned by a static
 * Bootstrapper. The static constructor creates the temperature collection-view provider and a
 * default bootstrapper that is told whether the code is running in design mode. SetBootstrapper
 * can later swap that bootstrapper out. Every property resolves from whichever kernel is current
 * at the moment it is read, and Startup resolves a few services early so they exist from launch.
 */
namespace CyvaVan.Core.ViewModels
{
    using CyvaVan.Common.Shared.Logger;
    using CyvaVan.Core.Services;
    using CyvaVan.Core.Services.Devices;
    using CyvaVan.Core.ViewModels.ModalDialog;
    using CyvaVan.Core.ViewModels.Sensors.SensorCollectionViews;
    using GalaSoft.MvvmLight;
    using Ninject;
    using System.ComponentModel;

    public class ViewModelLocator
    {
        private static readonly TempSensorsCollectionViewProvider TempProvider;
        private static Bootstrapper bootStrapper;

        #region ==== Constructors ==========================================================

        static ViewModelLocator()
        {
            TempProvider = new TempSensorsCollectionViewProvider();

            // The static constructor runs before any other static member, including
            // SetBootstrapper, so on this run the field is still null and a default bootstrapper
            // is always created.
            if (bootStrapper == null)
            {
                bootStrapper = new Bootstrapper(ViewModelBase.IsInDesignModeStatic);
            }
        }
        #endregion Constructors

        #region ==== Properties ============================================================

        /// <summary>
        /// The field is read on each access, so after SetBootstrapper every property below resolves
        /// from the new kernel.
        /// </summary>
        public static IKernel Container => bootStrapper.Kernel;

        public static IAppCommonServices CommonServices
        {
            get
            {
                return Container.Get<IAppCommonServices>();
            }
        }

        /// <summary>
        /// Each read asks the kernel again; whether the same object comes back depends on the
        /// kernel's bindings, not on this class.
        /// </summary>
        public MainWindowViewModel Main => Container.Get<MainWindowViewModel>();

        public HomeTabViewModel HomeTabViewModel => Container.Get<HomeTabViewModel>();

        public AsetekCoolerViewModel AsetekCoolerViewModel => Container.Get<AsetekCoolerViewModel>();

        public AboutViewModel AboutViewModel => Container.Get<AboutViewModel>();

        public ConfigureViewModel ConfigureViewModel => Container.Get<ConfigureViewModel>();

        public GraphingViewModel GraphingViewModel => Container.Get<GraphingViewModel>();

        public GraphingConfigureViewModel GraphingConfigureViewModel => Container.Get<GraphingConfigureViewModel>();

        public SensorDialogViewModel SensorDialogViewModel => Container.Get<SensorDialogViewModel>();

        public SettingsViewModel SettingsViewModel => Container.Get<SettingsViewModel>();

        public ChooseCaseImageViewModel ChooseCaseImageViewModel => Container.Get<ChooseCaseImageViewModel>();

        public static DevicesViewModel DevicesViewModel => Container.Get<DevicesViewModel>();

        public static DeviceViewModelsPool DeviceViewModelsPool => Container.Get<DeviceViewModelsPool>();

        /// <summary>
        /// The provider is created once in the static constructor, so every read returns that one
        /// provider's view.
        /// </summary>
        public static ICollectionView TempView => TempProvider.CollectionView;
        #endregion Properties

        #region ==== Methods ===============================================================

        /// <summary>
        /// Replaces the kernel for later lookups only; objects already resolved from the previous
        /// kernel are not affected.
        /// </summary>
        public static void SetBootstrapper(Bootstrapper boot)
        {
            bootStrapper = boot;
        }

        /// <summary>
        /// Resolving the services only for their construction side effects forces them to exist at
        /// startup (service messages, profile switching, the client-side device queries). The local
        /// variables are otherwise unused.
        /// </summary>
        public static void Startup()
        {
            var s = Container.Get<ServiceMessageDisplayService>();
            var profiles = Container.Get<ProfileService>();
            var deviceMonitoring = Container.Get<DeviceMonitoringService>();
        }
        #endregion Methods
    }
}
