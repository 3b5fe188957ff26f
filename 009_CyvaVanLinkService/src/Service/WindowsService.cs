namespace CyvaVan.LinkService.Service
{
    using System;
    using System.ComponentModel;
    using System.ServiceProcess;
    using System.Threading.Tasks;

    using CyvaVan.Common;
    using CyvaVan.Common.Shared;
    using CyvaVan.LinkService.Service.Base;
    using CyvaVan.Service.Common.Interfaces;

    using Ninject;

    /// <summary>
    /// Contains service methods.
    /// </summary>
    public class WindowsService : DeviceArrivalServiceBase
    {
        #region Private Fields

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Disposal flag;
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Devices monitor
        /// </summary>
        private IDevicesMonitor monitor = null;

        private DeviceCache.Services.GlobalDeviceCache deviceCache = null;

        /// <summary>
        /// LinkServer instance
        /// </summary>
        private LinkServer linkServer;

        /// <summary>
        /// Contains mutex with SMBus admin rights
        /// </summary>
        private SMBusMutexContainer mutexContainer = null;

        /// <summary>
        /// Service name
        /// </summary>
        private string serviceName = "CLinkIntegrationService";

        #endregion Private Fields

        #region Constructors

        public WindowsService()
        {
            this.InitializeComponent();

            this.ServiceName = this.serviceName;
        }

        /// <summary>
        /// The finalizer passes false, so managed members such as the monitor are left to their own
        /// finalizers.
        /// </summary>
        ~WindowsService()
        {
            this.Dispose(false);
        }

        #endregion Constructors

        #region Internal Methods

        /// <summary>
        /// Lets the service logic be started directly, outside the Service Control Manager, through
        /// the protected OnStart.
        /// </summary>
        internal void Start(string[] args)
        {
            this.OnStart(args);
        }

        #endregion Internal Methods

        #region Protected Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Dispose method was called explicitly or by finalizer</param>
        protected override void Dispose(bool disposing)
        {
            // Guards against running the cleanup twice when both Dispose and the finalizer reach
            // here.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }

                if (this.monitor != null)
                {
                    this.monitor.Dispose();
                    this.monitor = null;
                }

                // Static guard-lock state is cleaned up only on explicit disposal, never from the
                // finalizer thread.
                ElmetecThreadDevicesGuardLock.DisposeStatics();
            }

            this.disposed = true;

            // The base class is always called, even on the finalizer path, so its own resources
            // get their chance to be released.
            base.Dispose(disposing); // Base class dispose
        }

        /// <summary>
        /// When implemented in a derived class, executes when a Stop command is sent to the service by the Service Control Manager (SCM) or when the operating system is shutting down.
        /// </summary>
        protected override void OnStop()
        {
            // The SMBus mutex is released before waiting on tasks, so other processes regain bus
            // access even if the wait or the server stop throws.
            this.ReleaseSMBusMutex();

            try
            {
                // Blocks the SCM callback thread on the async wait; the loop inside is bounded, so
                // the stop request still returns within a few seconds.
                this.AwaitLongRunningTasks().GetAwaiter().GetResult();

                // If OnStart failed before the server was created, linkServer is null here; the
                // resulting exception is logged by the catch below and the power watcher is then
                // not released.
                this.linkServer.Stop();
                this.ReleasePowerManagementWatcher();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// When implemented in a derived class, executes when the system is shutting down. Specifies what should occur immediately prior to the system shutting down.
        /// </summary>
        protected override void OnShutdown()
        {
            this.ReleaseSMBusMutex();
            try
            {
                this.AwaitLongRunningTasks().GetAwaiter().GetResult();

                // The base shutdown runs only after pending device tasks have had their chance to
                // finish, and before the server stops accepting requests.
                base.OnShutdown();

                this.linkServer.Stop();
                this.ReleasePowerManagementWatcher();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Releases the power management watcher.
        /// </summary>
        private void ReleasePowerManagementWatcher()
        {
            try
            {
                PowerManagementWatcher.Instance.PowerManagementStatusChanged -= this.PowerManagementStatusChanged;
                PowerManagementWatcher.Instance.Dispose();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Awaits for long running tasks.
        /// </summary>
        /// <returns>Awaitable task</returns>
        protected async Task AwaitLongRunningTasks()
        {
            try
            {
                // A null linkServer throws here, and the catch swallows it, so the wait is simply
                // skipped.
                if (this.linkServer.HasLongRunningTasks)
                {
                    // Since we're here - device has been removed and there are some tasks
                    // scheduled which just need more time. Let's wait.
                    for (int WaitForTasksTimeout = 0; WaitForTasksTimeout < 4700 && this.linkServer.HasLongRunningTasks; WaitForTasksTimeout += 100)
                    {
                        await Task.Delay(100);
                    }
                }
            }
            catch (Exception)
            {
                // We can possibly have all sorts of exceptions here
            }
        }

        /// <summary>
        /// When implemented in a derived class, executes when a Start command is sent to the service by the Service Control Manager (SCM) or when the operating system starts (for a service that starts automatically). Specifies actions to take when the service starts.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            base.OnStart(args);

            // Created before the try block so that a mutex failure cannot prevent the rest of
            // startup; CreateSMBusMutex logs its own errors and leaves the container null.
            this.CreateSMBusMutex();

            try
            {
                // The handler is subscribed first so that ReleasePowerManagementWatcher has a
                // matching subscription to remove on stop.
                PowerManagementWatcher.Instance.PowerManagementStatusChanged += this.PowerManagementStatusChanged;

                var startup = new Startup(args);
                // Dependencies must be configured before anything is resolved from the global
                // kernel below.
                startup.ConfigureDependencies();

                this.monitor = DeviceCache.GlobalLocator.Kernel.Get<IDevicesMonitor>();
                // The monitor is assigned before Start, so a device arrival during startup can
                // already reach it.
                this.monitor.Start();

                this.deviceCache = DeviceCache.GlobalLocator.Kernel.Get<DeviceCache.Services.GlobalDeviceCache>();

                // Any exception earlier in this block leaves linkServer null; it is logged and the
                // service still reports as running.
                this.linkServer = new LinkServer();
                this.linkServer.Start();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            Console.WriteLine("Server is running");
        }

        private void PowerManagementStatusChanged(object sender, PowerManagementWatcher.PowerManagementStatusChangedEventArgs e)
        {
        }

        private void DoStopService(object arg)
        {
            this.Stop();
        }

        protected override void OnDeviceArrival()
        {
            try
            {
                // Arrivals can be signalled before OnStart has resolved the monitor or after
                // Dispose has cleared it; both cases are ignored.
                if (this.monitor != null)
                {
                    this.monitor.OnDeviceArrival();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Creates object that can be used for interprocess
        /// communication regarding SMBus access reason (setting up
        /// the controller's settings, changing LEDS, and etc).
        /// </summary>
        private void CreateSMBusMutex()
        {
            try
            {
                this.mutexContainer = new SMBusMutexContainer();

                // Downgrade service rights. This will allow it to work normally and do all
                // it's magic. But since some stuff still may require rights it will upgrade
                // dynamically.
                this.mutexContainer.DowngradeRights();
            }
            catch (Exception ex)
            {
                // Cleared on failure so that ReleaseSMBusMutex does not dispose a half-initialised
                // container.
                this.mutexContainer = null;
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Releases SMBus mutex
        /// </summary>
        private void ReleaseSMBusMutex()
        {
            try
            {
                if (this.mutexContainer != null)
                {
                    this.mutexContainer.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion Private Methods
    }
}
