using System;
using Ninject;
using CyvaVan.DeviceCache.NinjectModules;
using CyvaVan.DeviceCache.Services;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Logger;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Service.Common.Core;
using CyvaVan.Common.Shared.Communication;

namespace CyvaVan.DeviceCache
{
    /// <summary>
    /// Static service locator over one Ninject kernel; Init must run before any accessor is used.
    /// </summary>
    public class GlobalLocator
    {
        private static IKernel kernel = null;
        public static IKernel Kernel
        {
            get
            {
                // Fails fast with a clear message instead of a null reference when Init has not
                // run.
                if (kernel == null)
                    throw new InvalidOperationException("Call ConfigureDependencies first!");
                return kernel;
            }
        }
        /// <summary>
        /// These accessors read the field directly, so before Init they throw
        /// NullReferenceException rather than the message above.
        /// </summary>
        public static GlobalDeviceCache DeviceCache { get { return kernel.Get<GlobalDeviceCache>(); } }
        public static SettingsCache SettingsCache { get { return kernel.Get<SettingsCache>(); } }
        public static NotificationService NotificationService { get { return kernel.Get<NotificationService>(); } }
        public static ExternalTemperatureService ExternalTemperatureService { get { return kernel.Get<ExternalTemperatureService>(); } }
        public static NLogConfigurator NLogConfigurator { get { return kernel.Get<NLogConfigurator>(); } }
        public static IContainsDebugLoggingServiceInteractionSettings DebugLoggingServiceInteractionSettings { get { return kernel.Get<IContainsDebugLoggingServiceInteractionSettings>(); } }
        /// <param name="testDevices">-test: the test module with its single mock device</param>
        /// <param name="allTestDevices">-testall: the test module with every mock device</param>
        /// <param name="pause">Pause between the monitor's passes in milliseconds, passed to whichever module is loaded.</param>
        public static void Init(bool testDevices, bool allTestDevices, int pause)
        {
            ConfigureDependencies(testDevices, allTestDevices, pause);
        }

        static void ConfigureDependencies(bool testDevices, bool allTestDevices, int pause)
        {
            kernel = new StandardKernel();
            if (testDevices || allTestDevices)
            {
                kernel.Load(new[] { new TestModule(testDevices, allTestDevices, pause) });
            }
            else
            {
                kernel.Load(new[] { new ProductionModule(pause) });
            }

            //workaround - prevents the recreation of the object on every call of Get when a TO implements more than one interface (e.g. IFeature)
            kernel.Bind<IServiceDependencyResolver>().ToConstant(new ServiceDependencyResolver(kernel));

            // Singleton scope gives every Get the same instance; without it each accessor call
            // would build a new service and lose its state.
            kernel.Bind<ICommunicationProvider>().To<CommunicationProvider>().InSingletonScope();
            // One singleton serves both SettingsCache and IHddMonitoringSettings, so both resolve
            // to the same object.
            kernel.Bind<SettingsCache, IHddMonitoringSettings>().To<SettingsCache>().InSingletonScope();
            kernel.Bind<NotificationService>().ToSelf().InSingletonScope();
            kernel.Bind<ExternalTemperatureService>().ToSelf().InSingletonScope();
            kernel.Bind<GlobalDeviceCache>().ToSelf().InSingletonScope();
        }
    }
}
