/*
 * Turns incoming calls into Rx streams. Each of OnControlDataArrived,
 * OnClientSpecificDevicesDataArrived, OnResetAlertState, OnShutDownService and Visit pushes its
 * argument into its own private Subject. Subscribers reach each Subject through the matching
 * IObservable property. A Subject is hot and keeps no history, so a subscriber gets only the
 * values pushed after it subscribed. The Send methods, settings and logging callbacks and
 * OnLedColor have empty bodies. OnDevicesConfigurationChanged returns an already completed task,
 * so awaiting it finishes at once.
 */
using System;
using System.Threading.Tasks;
using System.Reactive.Subjects;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.DeviceCache.Services
{
    public class CommunicationProvider : ICommunicationProvider, ISensorVisitor, ILedColorCommunicationProvider
    {
        private readonly Subject<DeviceCommunicationData> controlDataSource = new Subject<DeviceCommunicationData>();
        private readonly Subject<DeviceCommunicationData[]> clientSpecificDevicesDataSource = new Subject<DeviceCommunicationData[]>();
        private readonly Subject<string> resetAlertEventSource = new Subject<string>();
        /// <summary>
        /// Typed as object because it only signals; OnShutDownService always pushes null, so
        /// subscribers must not read the value.
        /// </summary>
        private readonly Subject<object> shutdownEventSource = new Subject<object>();
        /// <summary>
        /// Fed only by Visit, the ISensorVisitor entry point, and exposed through OnVisit.
        /// </summary>
        private readonly Subject<DeviceCommunicationData[]> onVisit = new Subject<DeviceCommunicationData[]>();

        public CommunicationProvider(IReadableSettings settings)
        {
            Settings = settings;
        }
        public IReadableSettings Settings { get; private set; }
        /// <summary>
        /// The property's declared type is IObservable, so it offers subscribers Subscribe but no
        /// OnNext.
        /// </summary>
        public IObservable<DeviceCommunicationData> ControlData
        {
            get { return this.controlDataSource; }
        }

        public IObservable<DeviceCommunicationData[]> ClientSpecificDevicesData
        {
            get { return this.clientSpecificDevicesDataSource; }
        }

        public IObservable<string> ResetAlertStateEvent
        {
            get { return this.resetAlertEventSource; }
        }

        public IObservable<object> ShutdownServiceEvent
        {
            get { return this.shutdownEventSource; }
        }

        public IObservable<DeviceCommunicationData[]> OnVisit{
            get { return onVisit; }
        }

        public void OnControlDataArrived(DeviceCommunicationData data)
        {
            this.controlDataSource.OnNext(data);
        }

        public void OnClientSpecificDevicesDataArrived(DeviceCommunicationData[] data)
        {
            this.clientSpecificDevicesDataSource.OnNext(data);
        }

        public void OnDebugLoggingChanged()
        {
        }

        public Task OnDevicesConfigurationChanged(DeviceChangedEventArgs args)
        {
            return Common.Shared.Utils.CompletedTask.Empty;
        }

        public void OnResetAlertState(string profileKey)
        {
            this.resetAlertEventSource.OnNext(profileKey);
        }

        public void OnShutDownService()
        {
            this.shutdownEventSource.OnNext(null);
        }

        public void SendAlertStateSensor(SensorInstance sensor)
        {
        }

        public void SendClientSpecificDevicesQuery()
        {
        }

        public void OnSettingsChanged()
        {
        }

        public void SendRunFileRequest(string fileName)
        {
        }

        /// <summary>
        /// Always returns true whatever message is passed, and sends nothing.
        /// </summary>
        public bool SendShowClientMessageRequest(string message)
        {
            return true;
        }

        public void Visit(DeviceCommunicationData[] communicationData)
        {
            onVisit.OnNext(communicationData);
        }

        public void OnLedColor(DeviceCommunicationData[] communicationData)
        {
        }

        public void SendDeviceSharingSettingsChanged(string[] devices)
        {
        }
    }
}
