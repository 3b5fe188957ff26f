/*
 * Holds a device's identity and its register access, and gives each family's device class two
 * decoders for register replies. Subclasses build their readings in ReadData and apply settings in
 * ProcessControlData, reading through ReadNumber and ReadText. Dispose releases the registers only
 * when they are disposable, so simulated registers pass through it untouched.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;

namespace CyvaVan.Module.HidDevices
{
    /// <summary>
    /// One device of the HID families, read and set through its registers.
    /// </summary>
    public abstract class HidDeviceBase : IDisposable
    {
        protected HidDeviceBase(DeviceInstance instance, IHidRegisters registers)
        {
            Instance = instance;
            Registers = registers;
        }

        public DeviceInstance Instance { get; }

        protected IHidRegisters Registers { get; }

        public abstract IEnumerable<DeviceCommunicationData> ReadData(IGroupsService groupsService);

        public abstract void ProcessControlData(DeviceCommunicationData data);

        public void Dispose()
        {
            (Registers as IDisposable)?.Dispose();
        }

        protected float ReadNumber(Enum register, int index = 0)
        {
            // Only the first 4 bytes of the reply are decoded as a float, in the machine's byte
            // order; a reply shorter than 4 bytes throws.
            return BitConverter.ToSingle(Registers.Read(register, index), 0);
        }

        protected string ReadText(Enum register)
        {
            // Text registers are always read at index 0, and the whole reply is taken as ASCII.
            return Encoding.ASCII.GetString(Registers.Read(register, 0));
        }
    }
}
