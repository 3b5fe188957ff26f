/*
 * Links the client to a SignalR server at CommunicationDefinitions.ServiceUrl through three hub
 * proxies on one connection. Server pushes are fed into Rx subjects and exposed as observables,
 * with the device, data, alert and LED streams moved to the dispatcher. All outgoing calls go
 * through ClientInvoke, which quietly drops them while the connection is not in the Connected
 * state. Construction starts a background task that tries to start the service and then connects.
 * A failed start retries after one second, and a connection error or a wake from sleep triggers a
 * full stop, service start and connect cycle.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Extensions;
using CyvaVan.Common.Shared.Logger;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.Utils;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;
using ILog = CyvaVan.Common.Shared.Logger.ILog;

namespace CyvaVan.Core.Services
{
    public class DataService : IServiceApi
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the URL is set before the
        /// HubConnection is built.
        /// </summary>
        private readonly string serverUrl = CommunicationDefinitions.ServiceUrl;

        private readonly Subject<DeviceChangedEventArgs> deviceChangedSource = new Subject<DeviceChangedEventArgs>();

        private readonly Subject<DeviceCommunicationData> serviceDataSource = new Subject<DeviceCommunicationData>();

        private readonly Subject<DeviceCommunicationData> serviceLedColorSource = new Subject<DeviceCommunicationData>();

        private readonly Subject<SensorInstance> alertSensorsDataSource = new Subject<SensorInstance>();

        private readonly Subject<string> fileToRunSource = new Subject<string>();

        private readonly Subject<string> messageToShowSource = new Subject<string>();

        private readonly Subject<object> deviceDataQueryRequestsSource = new Subject<object>();

        private readonly Subject<string[]> deviceSharingSettingsChanged = new Subject<string[]>();

        private readonly IHubProxy clientHub;

        private readonly IHubProxy serviceHub;

        private readonly IHubProxy devicesHub;

        private readonly HubConnection connection;

        private readonly ILog logger;

        /// <summary>
        /// Written from the connection's StateChanged callback and read by ClientInvoke, so it
        /// tracks the latest reported state rather than the result of Connect.
        /// </summary>
        private bool isConnected;

        public DataService()
        {
            logger = this.CreateLogger();
            // Handler on a process-wide singleton event; coming back Awake forces a reconnect
            // because the connection may have gone stale during sleep.
            PowerManagementWatcher.Instance.PowerManagementStatusChanged += PowerManagementStatusChanged;

            connection = new HubConnection(serverUrl);
            connection.Error += OnConnectionError;
            connection.StateChanged += OnConnectionStateChanged;

            clientHub = connection.CreateHubProxy("ClientToServerHub");
            // With TypeNameHandling.Auto, Json.NET writes and reads $type only where the runtime
            // type differs from the declared one, so derived payload types keep their type across
            // the hub.
            clientHub.JsonSerializer.TypeNameHandling = TypeNameHandling.Auto;

            serviceHub = connection.CreateHubProxy("ServerToClientHub");
            serviceHub.JsonSerializer.TypeNameHandling = TypeNameHandling.Auto;

            devicesHub = connection.CreateHubProxy("DeviceMonitorHub");
            devicesHub.JsonSerializer.TypeNameHandling = TypeNameHandling.Auto;

            // Each incoming array is split, so an array of three items gives three OnNext calls in
            // array order and an empty array gives none.
            serviceHub.On<DeviceCommunicationData[]>("OnData", data =>
            {
                foreach (var datum in data)
                {
                    serviceDataSource.OnNext(datum);
                }
            });
            serviceHub.On<DeviceCommunicationData[]>("OnLedColor", data =>
            {
                foreach (var datum in data)
                {
                    serviceLedColorSource.OnNext(datum);
                }
            });

            // Hub handlers are registered here, before the background task calls Start, so the
            // proxies are subscribed when the connection opens.
            serviceHub.On<SensorInstance>("OnAlertSensor", sensor => { alertSensorsDataSource.OnNext(sensor); });
            serviceHub.On<string>("OnRunFileRequest", filePath =>
            {
                fileToRunSource.OnNext(filePath);
            });
            serviceHub.On<string>("OnShowClientMessageRequest", message =>
            {
                messageToShowSource.OnNext(message);
            });
            // The request carries no payload, so null is pushed only as a signal that a query is
            // wanted.
            serviceHub.On("OnDeviceDataQueryRequest", () =>
            {
                deviceDataQueryRequestsSource.OnNext(null);
            });
            // Unlike the other handlers, this one listens on the device monitor hub.
            devicesHub.On<DeviceChangedEventArgs>("OnDevicesConfigurationChanged", data =>
            {
                deviceChangedSource.OnNext(data);
            });
            serviceHub.On<string[]>("OnSendDeviceSharingSettingsChanged", devices =>
            {
                deviceSharingSettingsChanged.OnNext(devices);
            });

            // Run off the constructing thread so building the service does not wait for the
            // service start or the connection.
            Task.Run(() =>
            {
                ServiceHelperUtil.TryStartService();
                Connect();
            });
        }

        public IObservable<DeviceChangedEventArgs> DeviceChanged
        {
            // ObserveOnDispatcher takes the dispatcher of the thread that reads the property, so
            // these four properties should be read on the UI thread. Each read returns a new
            // wrapper over the same subject.
            get { return deviceChangedSource.ObserveOnDispatcher(); }
        }

        public IObservable<DeviceCommunicationData> Data
        {
            get { return serviceDataSource.ObserveOnDispatcher(); }
        }

        public IObservable<SensorInstance> AlertSensors
        {
            get { return alertSensorsDataSource.ObserveOnDispatcher(); }
        }

        public IObservable<DeviceCommunicationData> LedColorReceived
        {
            get { return serviceLedColorSource.ObserveOnDispatcher(); }
        }

        /// <summary>
        /// Returned without dispatcher marshalling, so subscribers get values on the SignalR
        /// receive thread and must switch threads themselves before touching UI.
        /// </summary>
        public IObservable<string> FileToRun
        {
            get { return fileToRunSource; }
        }

        public IObservable<string> MessageToShow
        {
            get { return messageToShowSource; }
        }

        public IObservable<object> DeviceDataQueryRequests
        {
            get { return deviceDataQueryRequestsSource; }
        }

        public IObservable<string[]> DeviceSharingSettingsChanged
        {
            get { return deviceSharingSettingsChanged; }
        }

        /// <summary>
        /// Each send maps to a method of the same name on the client-to-server hub through
        /// ClientInvoke, so all of them return an already completed task while disconnected.
        /// </summary>
        public Task SendControlData(DeviceCommunicationData data)
        {
            return ClientInvoke("OnData", data);
        }

        public Task ResetAlertState(string profileKey)
        {
            return ClientInvoke("OnResetAlertState", profileKey);
        }

        public Task ShutdownService()
        {
            return ClientInvoke("OnShutDownService");
        }

        public Task DebugLoggingChanged()
        {
            return ClientInvoke("OnDebugLoggingChanged");
        }

        public Task SettingsChanged()
        {
            return ClientInvoke("OnSettingsChanged");
        }

        public Task SendClientDeviceQueryData(DeviceCommunicationData[] data)
        {
            return ClientInvoke("OnClientDeviceQuery", data);
        }

        /// <summary>
        /// While not connected, the call is dropped and a completed task is returned, so an
        /// awaiting caller continues at once. An exception thrown while starting Invoke is logged
        /// and swallowed. A fault reported later through the returned task still reaches whoever
        /// awaits it.
        /// </summary>
        internal Task ClientInvoke(string method, params object[] data)
        {
            try
            {
                if (!isConnected)
                {
                    return CompletedTask.Empty;
                }

                var clientHubProxyInvokeAsync = clientHub.Invoke(method, data);
                return clientHubProxyInvokeAsync;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return CompletedTask.Empty;
            }
        }

        public void Disconnect()
        {
            logger.Trace("Disconnect+");
            try
            {
                // Exceptions from Stop are ignored so that Reconnect can go on to the service
                // start and Connect.
                connection.Stop();
            }
            catch (Exception)
            {
            }

            logger.Trace("Disconnect-");
        }

        private void PowerManagementStatusChanged(object sender, PowerManagementWatcher.PowerManagementStatusChangedEventArgs e)
        {
            logger.Trace("PowerManagementStatusChanged, PowerManagementStatus = {0}", e.PowerManagementStatus.ToString());

            if (e.PowerManagementStatus == PowerManagementWatcher.PowerStatus.Awake)
            {
                Reconnect();
            }
        }

        /// <summary>
        /// Returns to its caller at the first await, so Reconnect and the constructor's task do not
        /// wait for the connection. Awaiting the start task inside try catches its fault, so
        /// nothing escapes this async void method.
        /// </summary>
        private async void Connect()
        {
            logger.Trace("Connect+");
            try
            {
                var startTask = connection.Start();
                // The continuation runs only when Start faults. It waits one second and calls
                // Connect again, so a server that is down is retried every second until a start
                // succeeds.
                startTask.ContinueWith(DelayedConnect, TaskContinuationOptions.OnlyOnFaulted).Unwrap();
                await startTask;
            }
            catch (Exception)
            {
            }
            logger.Trace("Connect-");
        }

        private void OnConnectionError(Exception ex)
        {
            logger.Trace("OnConnectionError");
            // Reconnect is moved to a pool thread because it stops the connection that raised this
            // error.
            Task.Run(() => Reconnect());
        }

        private void Reconnect()
        {
            logger.Trace("Reconnect+");
            // Stop comes first so the old connection is closed before the service is started and a
            // new Start is issued.
            Disconnect();
            ServiceHelperUtil.TryStartService();
            Connect();
            logger.Trace("Reconnect-");
        }

        private void OnConnectionStateChanged(StateChange stateChange)
        {
            logger.Trace("OnConnectionStateChanged, stateChange = {0}", stateChange.NewState.ToString());
            // Connecting, Reconnecting and Disconnected all clear the flag, so sends are dropped
            // during SignalR's own reconnect attempts too.
            isConnected = stateChange.NewState == ConnectionState.Connected;
        }

        /// <summary>
        /// Receives the faulted start task from ContinueWith.
        /// </summary>
        private async Task DelayedConnect(Task t)
        {
            await Task.Delay(TimeSpan.FromSeconds(1));
            Connect();
        }
    }
}
