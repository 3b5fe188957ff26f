/*
 * Runs sensor reads, control commands and fan commands against the devices listed by a shared
 * enumerator. Each operation opens a device through the factory inside an
 * ElmetecThreadDevicesGuardLock scope, wraps it in a ZalvivoCommunicationDataHandler, and disposes
 * it before the lock scope ends. Devices that cannot be opened or are unsupported are skipped
 * rather than failing the operation. External temperature data is queued without opening a device.
 */
namespace CyvaVan.Devices.Zalvivo
{
    using CyvaVan.Common;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.Shared.Communication;
    using CyvaVan.Common.Shared.DataSerialization;
    using CyvaVan.Common.Shared.DataSerialization.Flextronics;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Utils;
    using CyvaVan.Devices.Zalvivo.Zalvivo;
    using CyvaVan.Devices.Zalvivo.Factories;
    using CyvaVan.Devices.Zalvivo.Interface;
    using CyvaVan.Module.Common;
    using SIUSBXpWrapper;
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    public class FlextronicsDeviceComponent : BaseControlledComponent, IControlFansComponent, IDeviceControl, IGroupsControlled, IDeviceArrivalComponent
    {
        private readonly IFlextronicsFactory factory;

        private readonly IDevicesEnumerator enumerator;

        private IGroupsService groupsService;

        public FlextronicsDeviceComponent(IFlextronicsFactory zalvivoFactory)
            : base(FlextronicsPathTokenParser.Instance)
        {
            this.factory = zalvivoFactory;
            // The enumerator is created once here and shared by every operation; OnDeviceArrival
            // re-enumerates it.
            this.enumerator = this.factory.CreateZalvivoEnumerator();
        }

        public void RegisterGroups(IGroupsService groups)
        {
            // Until this is called the field stays null, and AcceptZalvivoDevice passes that null
            // to UpdateInfo.
            this.groupsService = groups;
        }

        public async Task SetAllFans100Percents()
        {
            // Devices are handled one at a time, each with its own lock scope, so one device is
            // open at once.
            foreach (DeviceInstance di in this.enumerator.GetDevices())
            {
                using (new ElmetecThreadDevicesGuardLock())
                {
                    using (IZalvivoDevice fd = await this.DoCreateZalvivoDevice(di))
                    {
                        if (fd != null)
                        {
                            ZalvivoCommunicationDataHandler handler = new ZalvivoCommunicationDataHandler(fd, di);
                            await handler.SetAllFans100Percents();
                        }
                    }
                }
            }
        }

        protected override async Task InternalAccept(ISensorVisitor visitor)
        {
            // The enumerator's GetDevices method itself is handed to the helper, not a snapshot
            // list; ThrowIfExists raises any exceptions collected from the per-device accepts.
            new AggregateExceptionBuilder(await DeviceAcceptHelper.Accept(enumerator.GetDevices, this.AcceptZalvivoDevice, visitor)).ThrowIfExists();
        }

        protected override async Task InternalProcessControlData(DeviceCommunicationData data)
        {
            // A message for a device that is no longer enumerated is dropped silently; if several
            // match, only the first is opened.
            var devices = this.enumerator.GetDevices().Where(x => data.DeviceInfo.Equals(x)).ToList();
            if (devices.Count == 0)
            {
                return;
            }

            using (new ElmetecThreadDevicesGuardLock())
            {
                using (IZalvivoDevice fd = await this.DoCreateZalvivoDevice(devices.FirstOrDefault()))
                {
                    if (fd != null)
                    {
                        // The handler receives data.DeviceInfo, not the matched enumerator entry.
                        ZalvivoCommunicationDataHandler handler = new ZalvivoCommunicationDataHandler(fd, data.DeviceInfo);
                        await handler.ProcessControlData(data);
                    }
                }
            }
        }

        protected override async Task InternalProcessExternalTemperatureData(DeviceCommunicationData data)
        {
            using (new ElmetecThreadDevicesGuardLock())
            {
                // Temperature data is only queued here, under the guard lock, without opening the
                // device; applying it is left to ZalvivoDevice.
                ZalvivoDevice.QueueExternalTemperatureData(data.DeviceInfo, data);
            }
        }

        private async Task AcceptZalvivoDevice(DeviceInstance di, ISensorVisitor visitor)
        {
            using (new ElmetecThreadDevicesGuardLock())
            {
                using (IZalvivoDevice fd = await this.DoCreateZalvivoDevice(di))
                {
                    if (fd != null)
                    {
                        ZalvivoVisitorWrapper visitorWrapper = new ZalvivoVisitorWrapper(visitor);
                        ZalvivoCommunicationDataHandler handler = new ZalvivoCommunicationDataHandler(fd, di);
                        await handler.Visit(visitorWrapper);

                        // Info is updated after the visit while the device is still open and the
                        // lock still held.
                        await fd.UpdateInfo(this.groupsService);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when opening throws USBDeviceOpenException or
        /// ZalvivoNotSupportedDeviceException, so every caller checks for null; any other exception
        /// propagates.
        /// </summary>
        private async Task<IZalvivoDevice> DoCreateZalvivoDevice(DeviceInstance instance)
        {
            IZalvivoDevice fd = null;
            try
            {
                fd = await this.factory.CreateZalvivoDevice(instance);
            }
            catch (USBDeviceOpenException)
            {
            }
            catch (Core.ZalvivoNotSupportedDeviceException)
            {
            }
            return fd;
        }

        public Task OnDeviceArrival()
        {
            // Enumeration happens synchronously, so the returned task is already complete.
            this.enumerator.EnumerateDevices();
            return CompletedTask.Empty;
        }
    }
}
