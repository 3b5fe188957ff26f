using System;

namespace CyvaVan.Common.Shared.Communication
{
    /// <summary>
    /// Raw report exchange with one HID device, as the firmware-update library uses it.
    /// </summary>
    public interface IHidCommunication : IDisposable
    {
        bool OpenConnection();

        bool CloseConnection();

        byte[] ReadData();

        bool WriteData(byte[] data);
    }
}
