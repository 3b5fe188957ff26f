/*
 * Simulates HID devices for test mode and passes their readings to a sensor visitor and control
 * data back to them. The Add methods wrap fake register sets in the same device classes used for
 * real hardware, each under its own DeviceInstance. Accept reads every device with whatever groups
 * service RegisterGroups last stored, null if none was registered. The device list is shared under
 * a lock, and reads and control dispatch work on a copy of it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyvaVan.Common;
using CyvaVan.Common.DevicesDefinitions;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.HidDevices.Coolit;
using CyvaVan.Module.HidDevices.Ixsavo;
using CyvaVan.Module.HidDevices.PowerSupplyUnit;

namespace CyvaVan.Module.HidDevices.Mocks
{
    /// <summary>
    /// The HID component of the test mode: simulated HX, Ixsavo and Coolit devices, read and set
    /// through the same device classes as real ones.
    /// </summary>
    public class HidDeviceComponentMock : IHidDeviceComponent
    {
        /// <summary>
        /// Guarded by locking on itself; Devices() returns a copy, so device reads and control
        /// handling run outside the lock.
        /// </summary>
        private readonly List<HidDeviceBase> devices = new List<HidDeviceBase>();

        private IGroupsService groupsService;

        public void AddFakeHXPowerSupplyUnit(int count)
        {
            for (var i = 0; i < count; i++)
            {
                // Every HX unit gets the PsuHx850i PID as four lowercase hex digits ("x4"), so
                // several units differ only in their FakeHid serial.
                Add(new PowerSupplyUnitDevice(CreateInstance(((int)Pids.PsuHx850i).ToString("x4")), new FakePowerSupplyUnitRegisters("HX850i")));
            }
        }

        public void AddFakeIxsavoDevice()
        {
            Add(new IxsavoPsuDevice(CreateInstance(((int)Pids.PsuRm).ToString("x4")), new FakeIxsavoPsuRegisters()));
        }

        public void AddFakeCoolitDevices(CoolitModel[] models)
        {
            foreach (var model in models)
            {
                Add(new CoolitDevice(CreateInstance(CoolitUtils.GetPid(model)), new FakeCoolitRegisters(model)));
            }
        }

        public void RegisterGroups(IGroupsService groups)
        {
            groupsService = groups;
        }

        public async Task Accept(ISensorVisitor visitor)
        {
            // As with real devices, one device's failure does not keep the others from the visitor.
            var errors = await DeviceAcceptHelper.Accept(Devices, AcceptDevice, visitor);
            new AggregateExceptionBuilder(errors).ThrowIfExists();
        }

        public Task ProcessControlData(DeviceCommunicationData data)
        {
            // Control data goes to the first device whose instance equals DeviceInfo; data for an
            // unknown device is dropped without error.
            Devices().FirstOrDefault(d => d.Instance == data.DeviceInfo)?.ProcessControlData(data);
            return Task.FromResult(0);
        }

        private Task AcceptDevice(HidDeviceBase device, ISensorVisitor visitor)
        {
            visitor.Visit(device.ReadData(groupsService).ToArray());
            return Task.FromResult(0);
        }

        private List<HidDeviceBase> Devices()
        {
            lock (devices)
            {
                return devices.ToList();
            }
        }

        private void Add(HidDeviceBase device)
        {
            lock (devices)
            {
                devices.Add(device);
            }
        }

        private DeviceInstance CreateInstance(string pid)
        {
            lock (devices)
            {
                // The serial number comes from the current device count: with two devices already
                // added, the next one is "FakeHid3".
                return new DeviceInstance(pid, "1b1c", "FakeHid" + (devices.Count + 1));
            }
        }
    }
}
