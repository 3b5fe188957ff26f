/*
 * Configures a Ninject kernel with the client's services and view models. Both constructors end in
 * SetUpKernel: the one-argument form creates a StandardKernel, the other takes a caller's kernel.
 * In design-time mode IServiceApi is left unbound, and everything else is bound the same way. Most
 * bindings are singletons, so every resolution shares one instance. IAppCommonServices,
 * IViewModelFactory, MainWindowViewModel and AsetekCoolerViewModel have no scope, so Ninject
 * creates a new one per request.
 */
using CyvaVan.Common.Shared.Logger;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Core.Services;
using CyvaVan.Core.Services.Devices;
using CyvaVan.Core.Settings;
using CyvaVan.Core.ViewModels;
using CyvaVan.Core.ViewModels.ModalDialog;
using CyvaVan.Core.ViewModels.Sensors.Charts;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using Ninject;

namespace CyvaVan.Core
{
    public class Bootstrapper
    {
        public Bootstrapper(bool designTime) : this(new StandardKernel(), designTime) { }

        public Bootstrapper(IKernel kernel, bool designTime)
        {
            this.kernel = kernel;
            // The flag is inverted here: designTime true means the DataService binding for
            // IServiceApi is skipped.
            SetUpKernel(Kernel, !designTime);
        }

        public IKernel Kernel
        {
            get
            {
                return kernel;
            }
        }

        public static void SetUpKernel(IKernel kernel, bool setDataService)
        {
            if (setDataService)
            {
                kernel.Bind<IServiceApi>().To<DataService>().InSingletonScope();
            }

            // The kernel itself is passed as a constructor argument, so AppCommonServices can
            // resolve further services from it; with no scope set, each resolution builds a new
            // instance.
            kernel.Bind<IAppCommonServices>().To<AppCommonServices>().WithConstructorArgument(kernel);
            kernel.Bind<IChartsService>().To<ChartSeriesMonitor>().InSingletonScope();

            // The settings live in the general and per-profile files of 008's store, the same files
            // the service reads.
            kernel.Bind<IKeyValueStoreFactory>().ToMethod(c => new KeyValueStoreFactory(new AppSettingsCollection(), new AppSettingsCollection())).InSingletonScope();
            kernel.Bind<IAppSettings>().To<AppSettings>().InSingletonScope();
            // The factory runs lazily when NLogConfigurator is first resolved, and then pulls the
            // IAppSettings singleton. The order of these Bind calls therefore does not matter, but
            // IAppSettings must be resolvable by then.
            kernel.Bind<NLogConfigurator>().ToMethod(c => new ClientNLogConfigurator(c.Kernel.Get<IAppSettings>())).InSingletonScope();
            kernel.Bind<ILoggingService>().To<SensorLoggingService>().InSingletonScope();
            kernel.Bind<SoftwareUpdateService>().ToSelf().InSingletonScope();
            // isTestMode is fixed to false for every resolution of this singleton.
            kernel.Bind<DisplayAdapterComponentFactory>().ToSelf().InSingletonScope().WithConstructorArgument("isTestMode", false);
            kernel.Bind<DeviceMonitoringService>().ToSelf().InSingletonScope();

            kernel.Bind<IViewModelFactory>().To<ViewModelFactory>();
            kernel.Bind<MainWindowViewModel>().ToSelf();
            kernel.Bind<HomeTabViewModel>().ToSelf().InSingletonScope();
            kernel.Bind<AsetekCoolerViewModel>().ToSelf();

            kernel.Bind<Core.ViewModels.DeviceViewModelsPool>().ToSelf().InSingletonScope();

            kernel.Bind<AlertStateService>().ToSelf().InSingletonScope();
            kernel.Bind<ConfigureViewModel>().ToSelf().InSingletonScope();
            kernel.Bind<AboutViewModel>().ToSelf().InSingletonScope();
            kernel.Bind<ProfileService>().ToSelf().InSingletonScope();
            kernel.Bind<SettingsViewModel>().ToSelf().InSingletonScope();
            kernel.Bind<ChooseCaseImageViewModel>().ToSelf().InSingletonScope();
            kernel.Bind<DevicesViewModel>().ToSelf().InSingletonScope();

            kernel.Bind<ServiceMessageDisplayService>().ToSelf().InSingletonScope();

            kernel.Bind<SensorViewModelFactory>().ToSelf().InSingletonScope();
            kernel.Bind<SensorDialogViewModel>().ToSelf().InSingletonScope();
        }


        #region Attributes (1) 

        /// <summary>
        /// Set once in the constructor and exposed through Kernel; SetUpKernel has already run on
        /// it by the time a caller can read it.
        /// </summary>
        private readonly IKernel kernel;

        #endregion Attributes 
    }
}
