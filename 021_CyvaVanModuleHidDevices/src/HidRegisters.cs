using System;
using System.IO;
using System.Linq;
using CyvaVan.Common;
using HidSharp;

namespace CyvaVan.Module.HidDevices
{
    /// <summary>
    /// The register protocol of the HID families, one request and one reply report each:
    /// request  [report id 0, command, register, index, length, data...]
    /// reply    [report id 0, status, length, data...]
    /// Commands are 1 identify, 2 read, 3 write; status 0 is success. The register is the
    /// position of the sensor or controller type in its enum. Numbers are 4-byte little-endian
    /// floats, names are ASCII, and written settings carry the bytes of the control data as sent.
    /// </summary>
    public class HidRegisters : IHidRegisters, IDisposable
    {
        #region Consts

        public const byte IdentifyCommand = 1;
        public const byte ReadCommand = 2;
        public const byte WriteCommand = 3;

        private const int Timeout = 500;

        #endregion

        #region Fields

        private readonly HidDevice device;

        private readonly HidStream stream;

        private readonly OnlyDeviceGuardWrapper guard;

        #endregion

        #region Constructors

        public HidRegisters(HidDevice device)
        {
            this.device = device;
            guard = new OnlyDeviceGuardWrapper(device.DevicePath);
            stream = device.Open();
            stream.ReadTimeout = Timeout;
            stream.WriteTimeout = Timeout;
        }

        #endregion

        #region Public methods

        public byte Identify()
        {
            return Transfer(IdentifyCommand, 0, 0, new byte[0])[0];
        }

        public byte[] Read(Enum register, int index)
        {
            return Transfer(ReadCommand, RegisterOf(register), index, new byte[0]);
        }

        public void Write(Enum register, int index, byte[] data)
        {
            Transfer(WriteCommand, RegisterOf(register), index, data);
        }

        public void Dispose()
        {
            stream.Dispose();
            guard.Dispose();
        }

        #endregion

        #region Private methods

        private static byte RegisterOf(Enum register)
        {
            return (byte)Array.IndexOf(Enum.GetValues(register.GetType()), register);
        }

        private byte[] Transfer(byte command, byte register, int index, byte[] data)
        {
            var request = new byte[device.GetMaxOutputReportLength()];
            request[1] = command;
            request[2] = register;
            request[3] = (byte)index;
            request[4] = (byte)data.Length;
            data.CopyTo(request, 5);

            // One request at a time per device (readings and settings come from different
            // threads), so each reply belongs to its request.
            guard.Wait();
            try
            {
                stream.Write(request);
                var reply = stream.Read();
                if (reply[1] != 0)
                {
                    throw new IOException(string.Format("Device {0} refused command {1} register {2} index {3}: status {4}", device.DevicePath, command, register, index, reply[1]));
                }

                return reply.Skip(3).Take(reply[2]).ToArray();
            }
            finally
            {
                guard.Release();
            }
        }

        #endregion
    }
}
