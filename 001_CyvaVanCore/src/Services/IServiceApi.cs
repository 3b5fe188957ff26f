using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DevicesData;
using System.Threading.Tasks;
using System;

namespace CyvaVan.Core.Services
{
    /// <summary>
    /// Link to the background service: streams pushed from it and calls sent to it.
    /// </summary>
    public interface IServiceApi
    {
        /// <summary>
        /// This event is fired when list of managed devices is changed
        /// </summary>
        IObservable<DeviceChangedEventArgs> DeviceChanged { get; }

        /// <summary>
        /// This event is fired when some device's data is received
        /// </summary>
        IObservable<DeviceCommunicationData> Data { get; }

        /// <summary>
        /// This event is fired when some PLED device's data is received to update color.
        /// </summary>
        IObservable<DeviceCommunicationData> LedColorReceived { get; }

        /// <summary>
        /// This event is fired when the sensor is alerted
        /// </summary>
        IObservable<SensorInstance> AlertSensors { get; }

        /// <summary>
        /// Stream of file names pushed by the service.
        /// </summary>
        IObservable<string> FileToRun { get; }

        /// <summary>
        /// Message to show
        /// </summary>
        IObservable<string> MessageToShow { get; }

        /// <summary>
        /// This event is fired when a client requests device data query
        /// </summary>
        IObservable<object> DeviceDataQueryRequests { get; }

        /// <summary>
        /// This event gets fired when Link settings are changed. Payload array is array of device_ids
        /// </summary>
        IObservable<string[]> DeviceSharingSettingsChanged { get; }

        /// <summary>
        /// This call distributes corresponding control data to the device it is addressed to
        /// </summary>
        /// <param name="data">Settings data to be applied</param>
        Task SendControlData(DeviceCommunicationData data);

        /// <summary>
        /// This call resets the alert state
        /// </summary>
        Task ResetAlertState(string profileKey);

        /// <summary>
        /// Asks the background service to stop.
        /// </summary>
        Task ShutdownService();

        /// <summary>
        /// Debugging have been changed
        /// </summary>
        Task DebugLoggingChanged();

        /// <summary>
        /// Tells the service that settings changed.
        /// </summary>
        Task SettingsChanged();

        /// <summary>
        /// Replies to a device data query with the collected data.
        /// </summary>
        Task SendClientDeviceQueryData(DeviceCommunicationData[] data);

        /// <summary>
        /// Called when the main window closes and before exit when an older copy is found; its
        /// errors are caught on close.
        /// </summary>
        void Disconnect();
    }
}
