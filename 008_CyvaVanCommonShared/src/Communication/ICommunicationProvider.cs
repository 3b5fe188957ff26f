using System;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DevicesData;

namespace CyvaVan.Common.Shared.Communication
{
    /// <summary>
    /// The service's link between the device components and the clients: control data and
    /// queries come in, device data and requests to the clients go out.
    /// </summary>
    public interface ICommunicationProvider : ISensorVisitor
    {
        IObservable<DeviceCommunicationData> ControlData { get; }

        IObservable<DeviceCommunicationData[]> ClientSpecificDevicesData { get; }

        IObservable<string> ResetAlertStateEvent { get; }

        IObservable<object> ShutdownServiceEvent { get; }

        IObservable<DeviceCommunicationData[]> OnVisit { get; }

        void OnControlDataArrived(DeviceCommunicationData data);

        void OnClientSpecificDevicesDataArrived(DeviceCommunicationData[] data);

        void OnDebugLoggingChanged();

        Task OnDevicesConfigurationChanged(DeviceChangedEventArgs args);

        void OnResetAlertState(string profileKey);

        void OnShutDownService();

        void SendAlertStateSensor(SensorInstance sensor);

        void SendClientSpecificDevicesQuery();

        void OnSettingsChanged();

        void SendRunFileRequest(string fileName);

        bool SendShowClientMessageRequest(string message);

        void Visit(DeviceCommunicationData[] communicationData);

        void SendDeviceSharingSettingsChanged(string[] devices);
    }

    /// <summary>
    /// Takes the LED colours that device components compute, for the clients.
    /// </summary>
    public interface ILedColorCommunicationProvider
    {
        void OnLedColor(DeviceCommunicationData[] communicationData);
    }

    /// <summary>
    /// Forgets the initial settings of removed devices, so they are applied again on return.
    /// </summary>
    public interface IInitialDevicesSettingsMonitor : ISensorVisitor
    {
        void RemoveInitialSettings(DeviceInstance device);

        void RemoveInitialSettings(System.Collections.Generic.List<string> pids);
    }
}
