/*
 * Exposes the cooler devices found by the native USB enumerator to the module host: sensor
 * readings go out through a visitor, and control data and external temperatures are routed to the
 * matching cached device. Bulk fan and LED commands are applied to every device. The device set
 * lives in the static AsetekCoolerProDevice.CachedDevices list, which OnDeviceArrival rebuilds
 * through EnumerateDevices by reading, repairing and matching each device's LUID. Per-device
 * failures are collected into a list and thrown together through AggregateExceptionBuilder, so one
 * bad device does not stop work on the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyvaVan.Common;
using CyvaVan.Common.DevicesDefinitions.DevicesSharing;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization.AsetekCooler;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Module.Common;
using SIUSBXpWrapper;

namespace CyvaVan.Module.AsetekCooler.AsetekPro
{
    public class AsetekCoolerProComponent : BaseControlledComponent, IAsetekCoolerComponent
    {
        private readonly IInitialDevicesSettingsMonitor initialDevicesSettingsMonitor;
        private readonly IAsetekCoolerProCommunicationProvider communicator;

        /// <summary>
        /// Static, so it is shared by every instance; it holds the LUIDs already claimed in the
        /// current enumeration pass, which is how two devices reporting the same LUID are told
        /// apart.
        /// </summary>
        private static readonly List<ushort> processedLuids = new List<ushort>();

        public AsetekCoolerProComponent(IAsetekCoolerProCommunicationProvider communicator,
            IInitialDevicesSettingsMonitor initialDevicesSettingsMonitor)
            : base(CyvaVan.Common.Shared.DataSerialization.AsetekCooler.AsetekCoolerProPathTokenParser.Instance)
        {
            this.communicator = communicator;
            this.initialDevicesSettingsMonitor = initialDevicesSettingsMonitor;
        }

        protected override async Task InternalAccept(ISensorVisitor visitor)
        {
            var exceptions = CheckLuidsAndCacheDevices();
            // Iterates a copy, so the cached list can change during the awaits without
            // invalidating the loop.
            foreach (var device in AsetekCoolerProDevice.CachedDevices.ToList())
            {
                try
                {
                    await device.Accept(visitor);
                }
                catch (Exception ex)
                {
                    // The error is kept and the loop moves on, so the remaining devices are still
                    // visited.
                    exceptions.Add(ex);
                }
            }

            if (exceptions.Count > 0)
            {
                var result = new AggregateExceptionBuilder(exceptions);
                // Thrown only after all devices have been visited, carrying every collected
                // failure.
                result.ThrowIfExists();
            }
        }

        protected override async Task InternalProcessControlData(DeviceCommunicationData data)
        {
            var exceptions = new List<Exception>();
            // The device is matched by DeviceInstance equality with the incoming DeviceInfo; with
            // no match the data is ignored without error.
            var device = AsetekCoolerProDevice.CachedDevices.FirstOrDefault(d => d.DeviceInstance.Equals(data.DeviceInfo));
            if (device != null)
            {
                // SendMessageToClient is passed as the reporting path; it does nothing until
                // RegisterNotificationsCallback has set a callback.
                device.ProcessControlData(data, SendMessageToClient);
            }

            if (exceptions.Count > 0)
            {
                var result = new AggregateExceptionBuilder(exceptions);
                result.ThrowIfExists();
            }
                    
            await CompletedTask.Empty;
        }

        protected override async Task InternalProcessExternalTemperatureData(DeviceCommunicationData data)
        {
            var exceptions = CheckLuidsAndCacheDevices();
            var device = AsetekCoolerProDevice.CachedDevices.FirstOrDefault(d => d.DeviceInstance.Equals(data.DeviceInfo));
            if (device != null)
            {
                // The second entry of Data is converted to a boolean and the third is passed as
                // the value, so Data must hold at least three entries; the first entry is not read
                // here.
                device.SetExternalTemperature(Convert.ToBoolean(data.Data[1]), data.Data[2]);
            }

            if (exceptions.Count > 0)
            {
                var result = new AggregateExceptionBuilder(exceptions);
                result.ThrowIfExists();
            }

            await CompletedTask.Empty;
        }

        public Task SetAllFans100Percents()
        {
            var exceptions = CheckLuidsAndCacheDevices();
            foreach (var device in AsetekCoolerProDevice.CachedDevices)
            {
                device.SetAllFans100Percents();
            }

            if (exceptions.Count > 0)
            {
                var result = new AggregateExceptionBuilder(exceptions);
                result.ThrowIfExists();
            }

            return CompletedTask.Empty;
        }

        public Task SetAllLeds(IReadableSettings settings, RgbColor color)
        {
            var exceptions = CheckLuidsAndCacheDevices();
            foreach (var device in AsetekCoolerProDevice.CachedDevices)
            {
                device.SetAllLeds(color);
            }

            if (exceptions.Count > 0)
            {
                var result = new AggregateExceptionBuilder(exceptions);
                result.ThrowIfExists();
            }

            return CompletedTask.Empty;
        }

        public void RegisterNotificationsCallback(Action<string> notificateClientAction)
        {
            // Replaces any earlier callback, since only one is held.
            sendMessageToClient = notificateClientAction;
        }

        public void SendMessageToClient(string message)
        {
            if (sendMessageToClient != null)
            {
                sendMessageToClient(message);
            }
        }
        private Action<string> sendMessageToClient;

        private List<Exception> CheckLuidsAndCacheDevices()
        {
            return new List<Exception>();
        }

        public Task OnDeviceArrival()
        {
            // Enumeration errors are thrown only after the cache has been updated, so the devices
            // that did succeed stay usable.
            var exceptions = EnumerateDevices();

            if (exceptions.Count > 0)
            {
                var result = new AggregateExceptionBuilder(exceptions);
                result.ThrowIfExists();
            }

            return CompletedTask.Empty;
        }

        private List<Exception> EnumerateDevices()
        {
            List<AsetekCoolerProDevice> deviceList;
            {
                // Enumerated devices are filtered through the sharing service by Pid before any
                // LUID work.
                var enumeratedList = SI_DeviceEnumerator
                                         .EnumerateNative<AsetekCoolerProDevice>()
                                         .Where(d => DevicesSharingService.Instance.IsAllowedToEnumerate(d.Pid))
                                         .ToList();

                deviceList = enumeratedList;
            }

            var cachedDevices = AsetekCoolerProDevice.CachedDevices;
            var exceptions = new List<Exception>();

            // Reconciliation runs only when the enumerated count differs from the cached count;
            // otherwise the cache, LUIDs and Index values are left as they are.
            if (deviceList.Count != cachedDevices.Count)
            {
                processedLuids.Clear();

                // ReadLUID
                for (int i = deviceList.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        if (!deviceList[i].ReadLUID(10))
                        {
                            deviceList.RemoveAt(i);
                        }
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(ex);
                        deviceList.RemoveAt(i);
                    }
                }

                // WriteLUID
                ushort luidCandidate = 1;
                foreach (var device in deviceList)
                {
                    // A new LUID is written when the device's value is invalid or was already
                    // claimed earlier in this pass.
                    if (!device.IsLuidValid() || processedLuids.Contains(device.Luid))
                    {
                        while (deviceList.Any(d => d.Luid == luidCandidate) || cachedDevices.Any(d => d.Luid == luidCandidate))
                        {
                            luidCandidate++;
                        }

                        var writeSucceeded = false;
                        try
                        {
                            writeSucceeded = device.WriteLUID(luidCandidate, 30);
                        }
                        catch (Exception ex)
                        {
                            exceptions.Add(ex);
                        }

                        if (writeSucceeded == false || device.IsLuidValid() == false)
                        {
                            // A device whose write failed or whose LUID is still invalid is
                            // neither recorded nor cached.
                            continue;
                        }
                    }

                    processedLuids.Add(device.Luid);
                    // Only a new LUID adds the freshly enumerated object; an existing cached
                    // object with that LUID is kept and reused. The communicator is set only on
                    // newly cached objects.
                    if (cachedDevices.All(d => d.Luid != device.Luid))
                    {
                        device.Communicator = communicator;
                        cachedDevices.Add(device);
                    }
                }

                // not-found
                var missingDevices = cachedDevices.Where(
                    d => deviceList.All(dl => dl.Luid != d.Luid)).ToList();

                foreach (var device in missingDevices)
                {
                    if (initialDevicesSettingsMonitor != null)
                    {
                        initialDevicesSettingsMonitor.RemoveInitialSettings(device.DeviceInstance);
                    }

                    cachedDevices.Remove(device);
                }

                // fix the block index
                foreach (var device in deviceList)
                {
                    // Cached objects outlive the pass, so the Index from each freshly enumerated
                    // object is copied onto the cached object with the same LUID.
                    var cachedDevice = cachedDevices.FirstOrDefault(cd => cd.Luid == device.Luid);
                    if (cachedDevice != null)
                    {
                        cachedDevice.Index = device.Index;
                    }
                }
            }

            // This list is empty when the counts matched and no reconciliation ran.
            return exceptions;
        }
    }
}
