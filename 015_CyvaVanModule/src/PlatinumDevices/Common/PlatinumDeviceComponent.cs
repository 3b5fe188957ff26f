/*
 * Routes control, sensor and firmware traffic to every connected device of this family, using a
 * device provider built in the constructor. Broadcasts such as visiting sensors, forcing fans to
 * full power or setting all LEDs run through DoDeviceAction, which tries each device and gathers
 * failures into one AggregateException. Incoming control data goes either to the firmware updater
 * or to the device found by serial number. Firmware state events become begin and end calls on the
 * matching device, plus messages to the client through the communicator. The control, temperature,
 * arrival and firmware handlers log exceptions, while the broadcast methods let the
 * AggregateException escape.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using CyvaVan.Common;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.PlatinumDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Module.Common;
using CyvaVan.Module.PlatinumDevices.Common.Firmware;
using CyvaVan.Module.PlatinumDevices.Common.Log;
using CyvaVan.Module.PlatinumDevices.Common.Utils;
using LongRunningTaskNotificationService = CyvaVan.Module.PlatinumDevices.Common.Utils.LongRunningTaskNotificationService;

namespace CyvaVan.Module.PlatinumDevices.Common
{
    public class PlatinumDeviceComponent : BaseControlledComponent, IPlatinumDeviceComponent
    {
        private readonly PlatinumDeviceProvider devicesProvider;
        private readonly IPlatinumDeviceCommunicator communicator;
        private XMCFirmwareUpdate firmwareUpdate;
        private readonly CoolingLogger logger;
        private readonly CoolingLogger fwLogger;
        /// <summary>
        /// Null until RegisterNotificationsCallback is called. SendMessageToClient drops messages
        /// while it is null, and a later registration replaces the earlier callback.
        /// </summary>
        private Action<string> sendMessageToClient;

        public PlatinumDeviceComponent(IPlatinumDeviceCommunicator communicator, IInitialDevicesSettingsMonitor initialDeviceMonitor) 
            : base(PlatinumDevicePathTokenParser.Instance)
        {
            this.communicator = communicator;
            // The notification service is reached through its type, not an instance, so this
            // assignment is shared by all components, and a later component's constructor replaces
            // it.
            LongRunningTaskNotificationService.Communicator = communicator;
            devicesProvider = new PlatinumDeviceProvider(communicator, initialDeviceMonitor);
            logger = new CoolingLogger("PlatinumDeviceComponent");
            fwLogger = new CoolingLogger("Firmware update");
            // The updater gets the provider to find devices and the two logging callbacks.
            // Subscribing here turns its state changes into device calls and client messages.
            firmwareUpdate = new XMCFirmwareUpdate(devicesProvider, NotifyDebug, NotifyException);
            firmwareUpdate.StateChanged += FirmwareUpdate_StateChanged;
        }

        ~PlatinumDeviceComponent()
        {
            if (firmwareUpdate != null)
            {
                firmwareUpdate.StateChanged -= FirmwareUpdate_StateChanged;
                firmwareUpdate = null;
            }
        }

        public void RegisterNotificationsCallback(Action<string> notificateClientAction)
        {
            sendMessageToClient = notificateClientAction;
        }

        public void SendMessageToClient(string message)
        {
            if (sendMessageToClient != null)
            {
                sendMessageToClient(message);
            }
        }

        protected override Task InternalAccept(ISensorVisitor visitor)
        {
            // Each device's visit is waited on with GetResult, so devices are visited one after
            // another, and a failed visit rethrows its exception for DoDeviceAction to collect.
            return DoDeviceAction(delegate(IPlatinumDevice device)
            {
                device.Accept(visitor).GetAwaiter().GetResult();
            });
        }

        public Task SetAllFans100Percents()
        {
            return DoDeviceAction(delegate(IPlatinumDevice device)
            {
                device.SetAllFans100Percents();
            });
        }

        public Task SetAllLeds(IReadableSettings settings, RgbColor color)
        {
            return DoDeviceAction(delegate (IPlatinumDevice device)
            {
                device.SetAllLeds(settings, color);
            });
        }

        /// <summary>
        /// Runs the action on every device from the provider even when earlier ones throw, then
        /// throws one AggregateException holding all failures. Example: with three devices where
        /// the second throws, the first and third still run and the aggregate holds one exception.
        /// The throw happens before any task is returned, so callers get it directly rather than as
        /// a faulted task.
        /// </summary>
        private Task DoDeviceAction(Action<IPlatinumDevice> action)
        {
            List<Exception> list = new List<Exception>();
            foreach (IPlatinumDevice device in devicesProvider.GetDevices())
            {
                try
                {
                    action(device);
                }
                catch (Exception item)
                {
                    list.Add(item);
                }
            }

            if (list.Count > 0)
            {
                throw new AggregateException(list);
            }

            return CompletedTask.Empty;
        }

        protected override Task InternalProcessControlData(DeviceCommunicationData data)
        {
            try
            {
                List<Exception> list = new List<Exception>();
                // The command type comes from the data's path token. Firmware data is the only
                // command handled here rather than passed to a device.
                var action = PlatinumDevicePathTokenParser.Instance.GetEnumValue<PlatinumDeviceCommandType>(data.DevicePathToken);
                if (action == PlatinumDeviceCommandType.PlatinumFirmwaresData)
                {
                    // The payload bytes are converted to a string and handed to the updater with
                    // the device info. No device lookup happens for this command.
                    firmwareUpdate.Upload(data.DeviceInfo, ByteDataDeserializer.ConvertStringFromBytes(data.Data));
                    return CompletedTask.Empty;
                }
                // Devices are matched by serial number, and an unknown serial is ignored without
                // error.
                IPlatinumDevice device = devicesProvider.GetDevice(data.DeviceInfo.SerialNumber);
                if (device != null)
                {
                    device.ProcessControlData(data, devicesProvider);
                }
                if (list.Count > 0)
                {
                    new AggregateExceptionBuilder(list).ThrowIfExists();
                }
            }
            catch (Exception e)
            {
                // Failures are logged, not rethrown, so the caller always gets the normal return.
                logger.Error(e);
            }

            return CompletedTask.Empty;
        }

        protected override Task InternalProcessExternalTemperatureData(DeviceCommunicationData data)
        {
            try
            {
                IPlatinumDevice device = devicesProvider.GetDevice(data.DeviceInfo.SerialNumber);
                if (device != null)
                {
                    device.ProcessExternalTemperatureData(data);
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            return CompletedTask.Empty;
        }

        /// <summary>
        /// Events are keyed by device instance. On success or failure, the device's end call runs
        /// before the client message is sent. Any exception from these steps is logged here and
        /// does not reach the updater that raised the event.
        /// </summary>
        private void FirmwareUpdate_StateChanged(object sender, FirmwareUpdateEventArgs e)
        {
            try
            {
                if (e.State == FirmwareUpdateState.Start)
                {
                    DoOnFirmwareUpdateBegin(e.InstanceKey);
                }
                else if (e.State == FirmwareUpdateState.Progress)
                {
                    // The share of the image taken so far, as the same single payload byte.
                    communicator.SendVisitData(new DeviceCommunicationData(e.InstanceKey, PlatinumDevicePathTokenParser.Instance.CreateToken(PlatinumDeviceSensorType.FirmwarePercentage), new byte[1]
                    {
                        (byte)e.Percent
                    }));
                }
                else if (e.State == FirmwareUpdateState.Success)
                {
                    DoOnFirmwareUpdateEnd(e.InstanceKey);
                    // After a successful update the client gets the firmware progress 100, a
                    // single payload byte.
                    communicator.SendVisitData(new DeviceCommunicationData(e.InstanceKey, PlatinumDevicePathTokenParser.Instance.CreateToken(PlatinumDeviceSensorType.FirmwarePercentage), new byte[1]
                    {
                        100
                    }));
                }
                else if (e.State == FirmwareUpdateState.Fail)
                {
                    DoOnFirmwareUpdateEnd(e.InstanceKey);
                    // A failed update ends the update state on the device and tells the client of
                    // the firmware error, with an empty payload.
                    communicator.SendVisitData(new DeviceCommunicationData(e.InstanceKey, PlatinumDevicePathTokenParser.Instance.CreateToken(PlatinumDeviceSensorType.FirmwareError), new byte[0]));
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Uses DoDeviceAction to walk every device but acts only on the one whose instance key
        /// equals the event's. A failure is logged rather than thrown.
        /// </summary>
        private void DoOnFirmwareUpdateBegin(DeviceInstance instanceKey)
        {
            try
            {
                DoDeviceAction(delegate(IPlatinumDevice coolerDevice)
                {
                    if (coolerDevice.InstanceKey.Equals(instanceKey))
                    {
                        coolerDevice.OnFirmwareUpdateBegin();
                    }
                });
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Same matching as the begin handler, calling OnFirmwareUpdateEnd instead. It runs for
        /// both the success and the failure state.
        /// </summary>
        private void DoOnFirmwareUpdateEnd(DeviceInstance instanceKey)
        {
            try
            {
                DoDeviceAction(delegate (IPlatinumDevice coolerDevice)
                {
                    if (coolerDevice.InstanceKey.Equals(instanceKey))
                    {
                        coolerDevice.OnFirmwareUpdateEnd();
                    }
                });
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// A tag is prefixed as "tag: message", and a null or empty tag logs the message alone.
        /// Example: tag "step" and message "done" log "step: done".
        /// </summary>
        private void NotifyDebug(string tag, string message)
        {
            if (string.IsNullOrEmpty(tag))
            {
                fwLogger.Info(message);
                return;
            }
            fwLogger.Info(string.Format("{0}: {1}", tag, message));
        }

        public void NotifyException(Exception e)
        {
            fwLogger.Error(e);
        }

        /// <summary>
        /// Enumerates the devices again through the provider on each arrival. Enumeration errors
        /// are logged, and the call still returns normally.
        /// </summary>
        public Task OnDeviceArrival()
        {
            try
            {
                devicesProvider.EnumerateDevices();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return CompletedTask.Empty;
        }
    }
}
