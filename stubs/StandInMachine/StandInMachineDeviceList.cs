// Stand-in for this machine's HID device list (HidSharp's DeviceList.Local, which finds no devices here):
// one device of each HID family the service reads, each on its own stand-in: a Barbuda Pro controller
// (stubs/HidDevices; listed under its bootloader's product id while it takes a firmware image, the list telling
// of each switch as a USB device re-enumerating does), a Platinum cooler (stubs/PlatinumCooler), a Coolit
// cooler, an HX and an Ixsavo power supply (stubs/HidFamilies).
// The service's configuration outside Windows (CyvaVan.Service.exe.config here) names it as 017's HID device list.
namespace CyvaVan.StandIns.Machine
{
    using System.Collections.Generic;
    using System.Linq;
    using CyvaVan.Common.DevicesDefinitions;
    using CyvaVan.Common.DevicesDefinitions.ProDevices;
    using CyvaVan.Module.HidDevices.Coolit;
    using CyvaVan.StandIns.PlatinumCooler;
    using CyvaVan.Stubs.HidDevices;
    using HidFamilies;
    using HidSharp;

    public class StandInMachineDeviceList : DeviceList
    {
        private readonly StandInProDevice proDevice = new StandInProDevice(BarbudaDeviceDefinition.DistinguishInfo, BarbudaDeviceDefinition.BootloaderDistinguishInfo, "MACHINE0C10");

        private readonly List<Device> devices = new List<Device>
        {
            new PlatinumCoolerStandIn((int)Pids.H100iPlatinum, "MACHINE0C18"),
            HidFamilyStandIns.Coolit(CoolitModel.H100i, "machine-coolit"),
            HidFamilyStandIns.PowerSupplyUnit(Pids.PsuHx850i, "machine-hx"),
            HidFamilyStandIns.Ixsavo("machine-ixsavo")
        };

        public StandInMachineDeviceList()
        {
            // The controller re-enumerates when it switches between its application and its bootloader.
            this.proDevice.Reenumerated += (sender, e) => this.RaiseChanged();
        }

        public override bool AreDriversBeingInstalled
        {
            get { return false; }
        }

        public override IEnumerable<Device> GetAllDevices()
        {
            return this.devices.Concat(new Device[] { this.proDevice.CurrentHidDevice }).ToList();
        }
    }
}
