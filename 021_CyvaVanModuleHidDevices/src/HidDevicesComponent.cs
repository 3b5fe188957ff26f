/*
 * Reads every attached Coolit cooler and HX and Ixsavo power supply, and applies incoming settings
 * to the one device they name. OpenDevices lazily opens one device after another from the cached
 * provider, and each caller disposes a device before the next is created. Accept hands that
 * sequence to DeviceAcceptHelper along with AcceptDevice. ProcessControlData walks the same
 * sequence until it finds the target. The groups service stored by RegisterGroups is handed to
 * every ReadData call, and it is null until RegisterGroups is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CyvaVan.Common;
using CyvaVan.Common.DevicesDefinitions;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.Common.HID;
using CyvaVan.Module.HidDevices.Coolit;
using CyvaVan.Module.HidDevices.Ixsavo;
using CyvaVan.Module.HidDevices.PowerSupplyUnit;
using HidSharp;

namespace CyvaVan.Module.HidDevices
{
    /// <summary>
    /// Finds the Coolit, HX and Ixsavo devices through the HID provider on every pass, reads them
    /// and applies the settings sent to them. Each device is opened only for the time of one
    /// read or write.
    /// </summary>
    public class HidDevicesComponent : IHidDeviceComponent
    {
        #region Fields

        private static readonly Pids[] PowerSupplyUnitPids =
        {
            Pids.PsuHx550i, Pids.PsuHx650i, Pids.PsuHx750i, Pids.PsuHx850i, Pids.PsuHx1000i, Pids.PsuHx1200i,
            Pids.PsuRm550i, Pids.PsuRm650i, Pids.PsuRm750i, Pids.PsuRm850i, Pids.PsuRm1000i,
            Pids.PsuHx1000i_2021, Pids.PsuHx1500i_2021
        };

        private IGroupsService groupsService;

        #endregion

        #region Public methods

        public void RegisterGroups(IGroupsService groups)
        {
            groupsService = groups;
        }

        public async Task Accept(ISensorVisitor visitor)
        {
            // The errors returned by the helper are raised together by the builder once the whole
            // pass is over.
            var errors = await DeviceAcceptHelper.Accept(OpenDevices, AcceptDevice, visitor);
            new AggregateExceptionBuilder(errors).ThrowIfExists();
        }

        public Task ProcessControlData(DeviceCommunicationData data)
        {
            // Enumerating opens devices one at a time. Each device is disposed by the using block
            // whether or not it matches, and the break stops enumeration, so devices after the
            // target are never opened.
            foreach (var device in OpenDevices())
            {
                using (device)
                {
                    if (device.Instance == data.DeviceInfo)
                    {
                        device.ProcessControlData(data);
                        break;
                    }
                }
            }

            // The work is done synchronously, so an already completed task is returned.
            return Task.FromResult(0);
        }

        #endregion

        #region Private methods

        private Task AcceptDevice(HidDeviceBase device, ISensorVisitor visitor)
        {
            visitor.Visit(device.ReadData(groupsService).ToArray());
            return Task.FromResult(0);
        }

        private IEnumerable<HidDeviceBase> OpenDevices()
        {
            var vid = (int)Vids.Elmetec;

            // All Coolit devices share one product id: "0c04" parsed as hex is 0x0c04, which is
            // 3076. The model byte has to be asked from each device.
            foreach (var hid in HidDeviceCachedProvider.GetDevices(vid, Convert.ToInt32(CoolitUtils.CoolitPid, 16)))
            {
                var registers = new HidRegisters(hid);
                // The model decides the product id the device is known by; models without a
                // CoolitModel are not handled here.
                var model = registers.Identify();
                // An id byte outside CoolitModel makes this code release the registers it opened
                // and skip the device. Otherwise the registers pass to the yielded device, which
                // disposes them.
                if (!Enum.IsDefined(typeof(CoolitModel), model))
                {
                    registers.Dispose();
                    continue;
                }

                // Formats the same product id as CoolitUtils.GetPid. Model byte 0x3C gives
                // "0c043c".
                var pid = CoolitUtils.CoolitPid + model.ToString("x2");
                yield return new CoolitDevice(new DeviceInstance(pid, "1b1c", GetSerial(hid)), registers);
            }

            // Each known power supply product id is queried in turn.
            foreach (var hid in PowerSupplyUnitPids.SelectMany(p => HidDeviceCachedProvider.GetDevices(vid, (int)p)))
            {
                // The device's own product id, written as four hex digits, becomes its instance
                // id.
                yield return new PowerSupplyUnitDevice(new DeviceInstance(hid.ProductID.ToString("x4"), "1b1c", GetSerial(hid)), new HidRegisters(hid));
            }

            foreach (var hid in HidDeviceCachedProvider.GetDevices(vid, (int)Pids.PsuRm))
            {
                yield return new IxsavoPsuDevice(new DeviceInstance(hid.ProductID.ToString("x4"), "1b1c", GetSerial(hid)), new HidRegisters(hid));
            }
        }

        /// <summary>
        /// Uses the serial number when the device reports one. A device whose serial read fails
        /// with IOException is identified by its device path instead.
        /// </summary>
        private static string GetSerial(HidDevice hid)
        {
            try
            {
                return hid.GetSerialNumber();
            }
            catch (IOException)
            {
                // Devices without a serial string are told apart by their path.
                return hid.DevicePath;
            }
        }

        #endregion
    }
}
