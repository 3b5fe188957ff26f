using System;

namespace CyvaVan.Module.HidDevices
{
    /// <summary>
    /// Register access to one device. Reads are addressed by the family's sensor type, writes by
    /// its controller type; the index is the sensor address or output page.
    /// </summary>
    public interface IHidRegisters
    {
        /// <summary>
        /// The model byte of the device (Coolit devices only tell their model this way).
        /// </summary>
        byte Identify();

        byte[] Read(Enum register, int index);

        void Write(Enum register, int index, byte[] data);
    }
}
