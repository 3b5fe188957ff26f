/*
 * Runs the service's device polling loop and sends incoming controller messages to the device
 * components that handle them. The constructor subscribes to the communication provider's streams,
 * and Start launches MainLoop, which resolves and registers the components once. MainLoop then
 * repeatedly raises device-arrival handling, lets every component accept a composite sensor
 * visitor, and pushes alert and reboot messages to the client. All component work goes through
 * RunTask on one of four task schedulers chosen by component kind, so exceptions are logged rather
 * than thrown. Until MainLoop has built deviceComponents, that field is null, and several handlers
 * return early because of it.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.DevicesSharing;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Extensions;
using CyvaVan.Common.Shared.Logger;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Devices.Zalvivo;
using CyvaVan.Module.AsetekCooler;
using CyvaVan.Module.Common;
using CyvaVan.Module.Dram;
using CyvaVan.Module.DisplayAdapter;
using CyvaVan.Module.HidDevices;
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.ProDevices;
using CyvaVan.Service.Common.Interfaces;
using CyvaVan.Service.Common.Components;
using CyvaVan.Service.Common.Services;
using CyvaVan.Service.Common.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;

namespace CyvaVan.Service.Common.Core
{
    public class DevicesMonitor : IDevicesMonitor, IDisposable
    {
        /// <summary>
        /// Number of arrival passes requested by a plain OnDeviceArrival call.
        /// </summary>
        private const int DefaultRetriesCount = 1;
        /// <summary>
        /// Number of arrival passes requested once when MainLoop starts, so arrival handlers run on
        /// the first ten awake iterations.
        /// </summary>
        private const int OnStartRetriesCount = 10;

        private readonly List<IDisposable> subscriptions = new List<IDisposable>();
        private readonly List<IDisposable> disposableComponents = new List<IDisposable>();
        private readonly List<IFirmwareUpdateComponent> firmwareUpdateComponents = new List<IFirmwareUpdateComponent>();

        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Caches the control component found for each routing key in FindDeviceControl, so the
        /// component list is searched only on the first lookup per key.
        /// </summary>
        private readonly ConcurrentDictionary<string, IDeviceControl> controlComponentsDictionary = new ConcurrentDictionary<string, IDeviceControl>();
        /// <summary>
        /// Remaining arrival passes; RaiseComponentOnDeviceArrival counts it down and clears
        /// onDeviceArrivalTrigger when it reaches zero.
        /// </summary>
        private int retries = DefaultRetriesCount;

        private readonly ICommunicationProvider dataHandler;
        private readonly IServiceDependencyResolver resolver;
        private readonly IGroupsService groupsService;
        private readonly ILog logger;

        private readonly SensorValueProvider sensorValueProvider;
        private readonly NotificationService notificationService;

        private readonly ThreadTaskScheduler devicesProcessingTaskScheduler;
        private readonly QueuedTaskScheduler platinumDevicesTaskScheduler;
        private readonly QueuedTaskScheduler directDevicesProcessingTaskScheduler;
        private readonly QueuedTaskScheduler updateDevicesTaskScheduler;

        private readonly MonitoringStatistics stats;
        /// <summary>
        /// Passed only to the PauseComponent built in InitializeComponents.
        /// </summary>
        private readonly int pause;

        /// <summary>
        /// Stays null until MainLoop calls InitializeComponents, so handlers that can fire earlier
        /// check it first.
        /// </summary>
        private ReadOnlyCollection<IDeviceComponent> deviceComponents;
        /// <summary>
        /// Set when the USB dongle check fails or the registry workaround reports a change, and
        /// cleared only after the client accepts the "NeedReboot" message.
        /// </summary>
        private bool doSendRebootMessage;
        private Task mainLoopTask;
        private bool disposed;
        /// <summary>
        /// Set by OnDeviceArrival or by a CPU-ID connection event; while set, each awake loop
        /// iteration calls the components' arrival handlers.
        /// </summary>
        private bool onDeviceArrivalTrigger;

        public DevicesMonitor(ICommunicationProvider communication, IServiceDependencyResolver dependencyResolver, IReadableSettings settings, int pause)
        {
            this.pause = pause;

            // The logger is created first because LogException may be called by any handler
            // subscribed below.
            this.logger = this.CreateLogger();

            this.groupsService = dependencyResolver.Resolve<IGroupsService>();
            this.sensorValueProvider = new SensorValueProvider(this.groupsService);
            this.notificationService = new NotificationService(settings, this, this.sensorValueProvider);
            this.stats = new MonitoringStatistics(settings);

            this.resolver = dependencyResolver;
            this.dataHandler = communication;

            // Professional and DRAM components share one queue, platinum devices get their own,
            // and every other component runs on the thread scheduler; Accept calls from the main
            // loop use the update queue.
            this.updateDevicesTaskScheduler = new QueuedTaskScheduler();
            this.directDevicesProcessingTaskScheduler = new QueuedTaskScheduler();
            this.devicesProcessingTaskScheduler = new ThreadTaskScheduler();
            this.platinumDevicesTaskScheduler = new QueuedTaskScheduler();

            // SubscribeComponents is a lazy iterator, so AddRange is what actually creates the
            // subscriptions; they are made last because the handlers use the schedulers and
            // services assigned above.
            subscriptions.AddRange(this.SubscribeComponents());

            // Registers on a static event, so faults from tasks nobody awaited anywhere in the
            // process are routed to this instance's logger.
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
        }

        ~DevicesMonitor()
        {
            Dispose(false);
        }

        public void Start()
        {
            // A second Start call is ignored, including one made after Stop, because mainLoopTask
            // stays set.
            if (this.mainLoopTask != null)
            {
                return;
            }

            // MainLoop is async void, so this task completes at MainLoop's first await and does
            // not track the loop itself.
            this.mainLoopTask = Task.Factory.StartNew(MainLoop, this.cancellationTokenSource.Token);
        }

        public void Stop()
        {
            // Only requests cancellation; MainLoop sees it at the top of its next iteration, and
            // RunTask passes the same token to tasks not yet started.
            this.cancellationTokenSource.Cancel();
        }

        public void SetDevicesPreset()
        {
            foreach (IPresetable presetable in deviceComponents.OfType<IPresetable>())
            {
                presetable.SetDevicePreset();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing false, as from the finalizer, only the disposed flag is set, and no
        /// managed objects are touched.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                this.devicesProcessingTaskScheduler.Dispose();
                this.platinumDevicesTaskScheduler.Dispose();
                this.directDevicesProcessingTaskScheduler.Dispose();
                this.updateDevicesTaskScheduler.Dispose();

                // Disposing the subscriptions stops further controller, firmware and alert-reset
                // messages from reaching the handlers.
                this.subscriptions.ForEach(s => s.Dispose());
                this.subscriptions.Clear();

                // disposableComponents is filled only by InitializeComponents, so if MainLoop
                // never ran there is nothing to dispose here.
                foreach (var component in this.disposableComponents)
                {
                    component.Dispose();
                }
            }

            this.disposed = true;
        }

        /// <summary>
        /// Each component's call is awaited before the next one starts, so components are handled
        /// one at a time, each on the scheduler for its kind.
        /// </summary>
        public async void SetAllFans100Percents()
        {
            foreach (var control in this.deviceComponents.OfType<IControlFansComponent>())
            {
                // Copies the loop variable into a local captured by the lambda, giving each task
                // its own component.
                var component = control;
                Func<Task> function = () => component.SetAllFans100Percents();
                await RunTask(function, GetProcessingTaskScheduler(component));
            }
        }

        public async void SetAllLedsColor(RgbColor color)
        {
            foreach (var ledControl in deviceComponents.OfType<IControlLedComponent>())
            {
                // Settings are resolved again inside the lambda, so each LED call reads them when
                // the task runs.
                Func<Task> function = () => ledControl.SetAllLeds(resolver.Resolve<IReadableSettings>(), color);
                await RunTask(function, GetProcessingTaskScheduler(ledControl));
            }
        }

        public async void RestoreAllFansFromAlert()
        {
            if (this.deviceComponents == null)
            {
                return;
            }

            foreach (var control in this.deviceComponents.OfType<IRestoreControlFansComponent>())
            {
                var component = control;
                Func<Task> function = () => component.RestoreControlFansFromAlert();
                await RunTask(function, GetProcessingTaskScheduler(component));
            }
        }

        public void SendRunFileRequest(string localPath)
        {
            dataHandler.SendRunFileRequest(localPath);
        }

        /// <summary>
        /// Every message on ControlData arrives here and also at OnFirmwareUpdateData, because both
        /// handlers subscribe to the same stream.
        /// </summary>
        public async void OnControllerData(DeviceCommunicationData data)
        {
            if (this.deviceComponents == null)
            {
                return;
            }

            // FindDeviceControl may yield zero, one or two components, and each receives the same
            // message in turn.
            foreach (var controlComponent in FindDeviceControl(data.DeviceInfo))
            {
                Func<Task> function = () => controlComponent.ProcessDeviceRequest(data);
                await RunTask(function, GetProcessingTaskScheduler(controlComponent));
            }
        }

        /// <summary>
        /// Only bootloader device types trigger work here; every other type falls through the
        /// switch and does nothing.
        /// </summary>
        public async void OnFirmwareUpdateData(DeviceCommunicationData data)
        {
            var type = DeviceTypeDetector.GetDeviceType(data.DeviceInfo);
            switch (type)
            {
                case DeviceType.BarbudaBootloader:
                case DeviceType.AntiguaBootloader:
                case DeviceType.JotunBootloader:
                case DeviceType.RevenantBootloader:
                case DeviceType.SpecOmegaBootloader:
                case DeviceType.KauaiBootloader:
                case DeviceType.BorealisBootloader:
                case DeviceType.SnarkBootloader:
                case DeviceType.SurturBootloader:
                case DeviceType.CrystalBootloader:
                case DeviceType.LightsabersBootloader:
                    // Bootloader messages are passed to the first firmware-update component that
                    // is also a professional-devices component, together with the communication
                    // provider for the transfer.
                    Func<Task> function = () => ((IFirmwareUpdateComponent)firmwareUpdateComponents.OfType<IProDevicesComponent>().First()).UpdateFirmware(data, dataHandler);
                    // Runs on the same queue as professional and DRAM component work.
                    await RunTask(function, directDevicesProcessingTaskScheduler);
                    break;
            }
        }

        /// <summary>
        /// Chosen by the runtime type of the component; for example, a DRAM component maps to the
        /// direct queue and a null component maps to the thread scheduler.
        /// </summary>
        private TaskScheduler GetProcessingTaskScheduler(object deviceComponent)
        {
            if (deviceComponent is IProDevicesComponent || deviceComponent is IDramComponent)
            {
                return directDevicesProcessingTaskScheduler;
            }
            if (deviceComponent is IPlatinumDeviceComponent)
            {
                return platinumDevicesTaskScheduler;
            }

            return this.devicesProcessingTaskScheduler;
        }

        /// <summary>
        /// StartNew with a Func&lt;Task&gt; yields a Task&lt;Task&gt;, and Unwrap makes the await
        /// wait for the inner asynchronous work, not just its start. Every exception, including
        /// cancellation, is logged and not rethrown, so callers iterating over components carry on.
        /// </summary>
        private async Task RunTask(Func<Task> function, TaskScheduler scheduler)
        {
            try
            {
                await Task.Factory
                    .StartNew(function, this.cancellationTokenSource.Token, TaskCreationOptions.None, scheduler)
                    .Unwrap();
            }
            catch (AggregateException e)
            {
                // Logs each inner exception of an AggregateException separately and marks all of
                // them as handled.
                e.Handle(ex =>
                {
                    LogException(ex);
                    return true;
                });
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs eventArgs)
        {
            // Marks the exception observed so the runtime does not treat it as unhandled, then
            // logs each inner exception.
            eventArgs.SetObserved();
            eventArgs.Exception.Handle(ex =>
            {
                LogException(ex);
                return true;
            });
        }

        private void LogException(Exception ex)
        {
            this.logger.Fatal(ex);
        }

        private void InitializeComponents()
        {
            // The list order sets the order in which Accept tasks and arrival tasks are started.
            // Only some components are asked to register groups with the groups service.
            this.deviceComponents = new List<IDeviceComponent>
            {
                this.ResolveRegisterComponent<ICpuIdComponent>(),
                this.ResolveRegisterComponent<IDramComponent>(isRegisterGroups: true),
                this.ResolveRegisterComponent<FlextronicsDeviceComponent>(isRegisterGroups: true),
                this.ResolveRegisterComponent<IAsetekCoolerComponent>(isRegisterGroups: true),
                this.ResolveRegisterComponent<IHidDeviceComponent>(isRegisterGroups: true),
                this.ResolveRegisterComponent<IProDevicesComponent>(isRegisterGroups: true),
                this.ResolveRegisterComponent<IClientSpecificDevicesComponent>(),
                this.ResolveRegisterComponent<IPlatinumDeviceComponent>(),
                this.ResolveRegisterComponent<IVirtualDeviceComponent>(),
                this.RegisterComponent<DisplayAdapterComponent>(new DisplayAdapterComponent()),
                this.RegisterComponent<PauseComponent>(new PauseComponent(pause))
            }.AsReadOnly();

            // The component lists are filled once here and used later by Dispose and
            // OnFirmwareUpdateData.
            disposableComponents.AddRange(deviceComponents.OfType<IDisposable>());
            firmwareUpdateComponents.AddRange(deviceComponents.OfType<IFirmwareUpdateComponent>());
        }

        private IEnumerable<IDisposable> SubscribeComponents()
        {
            yield return this.dataHandler.ControlData.Subscribe(this.OnControllerData);
            yield return this.dataHandler.ControlData.Subscribe(this.OnFirmwareUpdateData);
            yield return this.dataHandler.ResetAlertStateEvent.Subscribe(this.OnResetAlertState);
        }

        private IDeviceComponent ResolveRegisterComponent<TComponent>(bool isRegisterGroups = false) where TComponent : IDeviceComponent
        {
            var component = resolver.Resolve<TComponent>();
            return this.RegisterComponent(component, isRegisterGroups);
        }

        /// <summary>
        /// Connects the optional capabilities of a component: group registration when requested,
        /// client notification messages, and remote availability changes. A component with none of
        /// these is returned unchanged.
        /// </summary>
        private IDeviceComponent RegisterComponent<TComponent>(TComponent component, bool isRegisterGroups = false)
            where TComponent : IDeviceComponent
        {
            if (component is IGroupsControlled)
            {
                if (isRegisterGroups)
                {
                    ((IGroupsControlled)component).RegisterGroups(this.groupsService);
                }
            }

            if (component is IComponentWithNotifications)
            {
                ((IComponentWithNotifications)component).RegisterNotificationsCallback(msg =>
                {
                    this.dataHandler.SendShowClientMessageRequest(msg);
                });
            }

            if (component is IRemoteAvailabilityStateComponent)
            {
                ((IRemoteAvailabilityStateComponent)component).RegisterAvailabilityStateChangedCallback(this.OnAvailabilityStateChanged);
            }

            return component;
        }

        /// <summary>
        /// Alert reset runs on the thread scheduler with the other non-direct work.
        /// </summary>
        private async void OnResetAlertState(string profileKey)
        {
            Func<Task> function = () => this.notificationService.ResetAlertState(profileKey);
            await RunTask(function, this.devicesProcessingTaskScheduler);
        }

        /// <summary>
        /// Maps the detected device type to the keys of the components that handle it. A
        /// Flextronics PSU goes to both the Flextronics and HID components, and an unlisted type
        /// yields nothing.
        /// </summary>
        private IEnumerable<IDeviceControl> FindDeviceControl(DeviceInstance instance)
        {
            var deviceType = DeviceTypeDetector.GetDeviceType(instance);
            switch (deviceType)
            {
                case DeviceType.Barbuda:
                case DeviceType.BarbudaLed:
                case DeviceType.Antigua:
                case DeviceType.Jotun:
                case DeviceType.JotunLed:
                case DeviceType.Revenant:
                case DeviceType.RevenantLed:
                case DeviceType.SpecOmega:
                case DeviceType.Kauai:
                case DeviceType.Borealis:
                case DeviceType.Snark:
                case DeviceType.Surtur:
                case DeviceType.SurturLed:
                case DeviceType.Crystal:
                case DeviceType.CrystalLed:
                case DeviceType.Lightsabers:
                    yield return GetControlComponent<IProDevicesComponent>("ProDevices");
                    break;

                case DeviceType.AsetekCooler:
                case DeviceType.AsetekCoolerV2:
                case DeviceType.AsetekCoolerPro:
                    yield return GetControlComponent<IAsetekCoolerComponent>("AsetekCooler");
                    break;

                case DeviceType.FlextronicsPSU:
                    yield return GetControlComponent<FlextronicsDeviceComponent>("Flextronics");
                    yield return GetControlComponent<IHidDeviceComponent>("HidDevice");
                    break;

                case DeviceType.PowerSupply:
                case DeviceType.IxsavoPSU:
                case DeviceType.Coolit:
                    yield return GetControlComponent<IHidDeviceComponent>("HidDevice");
                    break;

                case DeviceType.Dram:
                case DeviceType.DramLed:
                case DeviceType.DramTimings:
                    yield return GetControlComponent<IDramComponent>("Dram");
                    break;

                case DeviceType.PlatinumCooler:
                case DeviceType.CujoCooler:
                    yield return GetControlComponent<IPlatinumDeviceComponent>("PlatinumDevice");
                    break;
            }
        }

        /// <summary>
        /// A missing component caches null under the key, so the lookup keeps returning null until
        /// restart.
        /// </summary>
        private IDeviceControl GetControlComponent<T>(string key) where T : IDeviceControl
        {
            if (!this.controlComponentsDictionary.ContainsKey(key))
            {
                this.controlComponentsDictionary[key] = this.deviceComponents.OfType<T>().FirstOrDefault();
            }

            return this.controlComponentsDictionary[key];
        }

        /// <summary>
        /// Runs once per Start on a pool thread and loops until cancellation. Each awake iteration
        /// applies device arrivals, updates every component through the visitor, logs timing and
        /// statistics, and sends alert sensors. A sleeping machine is polled every five seconds.
        /// </summary>
        private async void MainLoop()
        {
            var settings = this.resolver.Resolve<IReadableSettings>();
            var hddMonitoringSettings = this.resolver.Resolve<IHddMonitoringSettings>();
            // The CPU-ID provider is initialised before components are resolved, with storage
            // monitoring turned off when the HDD settings require it.
            CpuIdRemoteProvider.Init(hddMonitoringSettings.DisableStorageMonitoring());
            var initialDeviceSettingsMonitor = this.resolver.Resolve<IInitialDevicesSettingsMonitor>();
            // One visitor fans each sensor reading out to the initial-settings monitor, the
            // communication provider, the sensor value provider and the statistics.
            var visitor = new CompositeSensorVisitor(settings, new ISensorVisitor[]
            {
                initialDeviceSettingsMonitor,
                this.dataHandler,
                this.sensorValueProvider,
                this.stats
            });

            this.InitializeComponents();

            var watch = new Stopwatch();
            long i = 0;
            double timeSumm = 0;

            try
            {
                // The |= keeps a reboot request that is already pending, and a failing check is
                // only logged.
                this.doSendRebootMessage |= !USBDongleStatusChecker.IsCorrect();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "USB Dongle checker error");
            }

            var deviceSharingComponent = new DeviceSharingComponent(initialDeviceSettingsMonitor);
            var triggerNotificationsComponent = new TriggerNotificationsComponent();

            // Requests ten arrival passes, so components get several chances to find devices after
            // start-up.
            this.OnDeviceArrival(OnStartRetriesCount);
            while (!this.cancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    this.doSendRebootMessage |= HidDevicesRegistryWorkaround.FixUpRegistry();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Registry workaround error");
                }

                if (this.doSendRebootMessage)
                {
                    // When the send fails, the flag stays set and the message is retried on the
                    // next iteration.
                    if (this.dataHandler.SendShowClientMessageRequest("NeedReboot"))
                    {
                        this.doSendRebootMessage = false;
                        this.logger.Debug("Reboot message sended");
                    }
                }

                if (PowerManagementWatcher.Instance.IsAwake)
                {
                    DevicesSharingService.Instance.ActualizeSharingSettings();
                    this.dataHandler.SendDeviceSharingSettingsChanged(DevicesSharingService.Instance.GetDevices());

                    watch.Restart();
                    await this.RaiseComponentOnDeviceArrival();

                    // All components run their Accept at the same time, and the loop waits for all
                    // of them to finish.
                    var subtasks = deviceComponents.Select(dc => this.AcceptDeviceComponent(dc, visitor, this.cancellationTokenSource.Token)).ToArray();
                    await Task.WhenAll(subtasks);

                    // The sharing and trigger-notification components run one after the other,
                    // only after every registered component has finished.
                    await this.AcceptDeviceComponent(deviceSharingComponent, visitor, cancellationTokenSource.Token);
                    await this.AcceptDeviceComponent(triggerNotificationsComponent, visitor, cancellationTokenSource.Token);

                    watch.Stop();
                    long time = watch.ElapsedMilliseconds;
                    // Keeps a running mean in timeSumm: with times of 100 and then 200 ms, the
                    // average goes to 100 and then to (100*1+200)/2 = 150.
                    var timeAverage = (timeSumm * i + time) / (i + 1);
                    timeSumm = timeAverage;
                    i++;

                    this.logger.Info($"TIME = {time}(avg: {timeAverage:.00}) ms");
                    this.logger.Info(this.stats.GetStats());
                    // Statistics are reset each pass, so every log line covers only one iteration.
                    this.stats.Reset();
                }
                else
                {
                    this.logger.Debug("Machine is sleeping ({0})", PowerManagementWatcher.Instance.PowerManagementStatus);
                    await Task.Delay(5000);
                }

                // Alert sensors are sent on every iteration, including those where the machine is
                // sleeping.
                foreach (var sensor in this.notificationService.GetAlertSensors())
                {
                    this.dataHandler.SendAlertStateSensor(sensor);
                }
            }
        }

        private async Task AcceptDeviceComponent(IDeviceComponent deviceComponent, ISensorVisitor visitor, CancellationToken token)
        {
            try
            {
                if (!token.IsCancellationRequested)
                {
                    var watch = Stopwatch.StartNew();
                    // The log label is the type name without "Component", so
                    // DisplayAdapterComponent is logged as DisplayAdapter.
                    var componentName = deviceComponent.GetType().Name.Replace("Component", string.Empty);

                    Func<Task> function = () => deviceComponent.Accept(visitor);
                    await this.RunTask(function, this.updateDevicesTaskScheduler);

                    watch.Stop();
                    this.logger.Debug("{0}: {1} ms", componentName, watch.ElapsedMilliseconds);
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        [Conditional("DEBUG")]
        private void SendNeedRebootMessageDebug()
        {
            this.doSendRebootMessage = true;
        }

        public void OnDeviceArrival()
        {
            OnDeviceArrival(DefaultRetriesCount);
        }

        /// <summary>
        /// Sets how many arrival passes follow. A count of 0 or 1 gives one pass, and a negative
        /// count is never decremented, so the trigger stays set.
        /// </summary>
        public void OnDeviceArrival(int retries)
        {
            this.retries = retries;
            this.onDeviceArrivalTrigger = true;
        }

        public async Task RaiseComponentOnDeviceArrival()
        {
            if (this.onDeviceArrivalTrigger)
            {
                var components = deviceComponents.OfType<IDeviceArrivalComponent>().ToArray();
                // Each component's arrival handler runs on the scheduler for its kind, and WhenAll
                // waits for all of them before retries is counted down.
                var tasks = components.Select<IDeviceArrivalComponent, Task>(c => RunTask(() => c.OnDeviceArrival(), GetProcessingTaskScheduler(c)));

                await Task.WhenAll(tasks);

                // Example: with retries at 10 the handlers run on ten awake iterations; with
                // retries already at 0, as after a connection event, they run once and the trigger
                // is cleared.
                if (this.retries > 0)
                {
                    this.retries--;
                }

                if (this.retries == 0)
                {
                    this.onDeviceArrivalTrigger = false;
                }
            }
        }

        public void OnAvailabilityStateChanged(string source, RemoteAvailabilityState state)
        {
            // Only a connection reported by the CPU-ID provider reopens arrival handling, and
            // retries is left as it is.
            if (source.Equals(CpuIdRemoteProvider.Tag) && state == RemoteAvailabilityState.ConnectionEstablished)
            {
                this.onDeviceArrivalTrigger = true;
            }
        }
    }
}
