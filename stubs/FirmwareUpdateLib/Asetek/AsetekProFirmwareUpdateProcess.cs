// Stand-in for the Asetek part of FirmwareUpdateLib (vendor firmware-update library, absent here).
// It sends the image file to the Asetek Pro cooler that waits in its bootloader, block by block
// through SiUSBXp.dll: 0xB0 with the image size, 0xB1 with a block number and up to 32 bytes, 0xB2
// with the CRC16 of the image. The bootloader answers [command, LUID hi, LUID lo, percent] or NACK
// (0x8F); any refusal, or no cooler in its bootloader, fails the update.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace FirmwareUpdateLib.Asetek
{
    public class AsetekProFirmwareUpdateProcess
    {
        private const int BlockSize = 32;

        private const byte Nack = 0x8F;

        private static readonly string[] ProPids = { "0c12", "0c13", "0c15", "0c16" };

        private readonly string path;

        public AsetekProFirmwareUpdateProcess(string path)
        {
            this.path = path;
        }

        public void UpdateFirmware()
        {
            byte[] image = File.ReadAllBytes(path);
            IntPtr handle = OpenBootloader();
            try
            {
                Send(handle, new byte[] { 0xB0, (byte)(image.Length >> 24), (byte)(image.Length >> 16), (byte)(image.Length >> 8), (byte)image.Length });
                for (int offset = 0, block = 0; offset < image.Length; offset += BlockSize, block++)
                {
                    Send(handle, new byte[] { 0xB1, (byte)(block >> 8), (byte)block }.Concat(image.Skip(offset).Take(BlockSize)).ToArray());
                }

                ushort crc = Crc16(image);
                Send(handle, new byte[] { 0xB2, (byte)(crc >> 8), (byte)crc });
            }
            finally
            {
                SI_Close(handle);
            }
        }

        private static IntPtr OpenBootloader()
        {
            uint count = 0;
            SI_GetNumDevices(ref count);
            for (uint i = 0; i < count; i++)
            {
                if (GetString(i, 3) == "1b1c" && ProPids.Contains(GetString(i, 4)) && GetString(i, 1).EndsWith("Bootloader"))
                {
                    IntPtr handle = IntPtr.Zero;
                    if (SI_Open(i, ref handle) == 0)
                    {
                        return handle;
                    }
                }
            }

            throw new IOException("No Asetek Pro cooler waits in its bootloader.");
        }

        private static void Send(IntPtr handle, byte[] frame)
        {
            uint done = 0;
            byte[] answer = new byte[64];
            if (SI_Write(handle, frame, (uint)frame.Length, ref done, IntPtr.Zero) != 0 || done != frame.Length
                || SI_Read(handle, answer, (uint)answer.Length, ref done, IntPtr.Zero) != 0 || done < 1 || answer[0] == Nack || answer[0] != frame[0])
            {
                throw new IOException($"The bootloader refused command 0x{frame[0]:X2}.");
            }
        }

        private static ushort Crc16(byte[] data)
        {
            ushort crc = 0;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0x8408 : crc >> 1);
                }
            }

            return crc;
        }

        private static string GetString(uint index, uint flag)
        {
            byte[] buffer = new byte[1024];
            return SI_GetProductString(index, buffer, flag) == 0 ? Encoding.ASCII.GetString(buffer).Trim('\0') : string.Empty;
        }

        [DllImport("SiUSBXp.dll")]
        private static extern int SI_GetNumDevices(ref uint count);

        [DllImport("SiUSBXp.dll")]
        private static extern int SI_GetProductString(uint index, [Out] byte[] buffer, uint flags);

        [DllImport("SiUSBXp.dll")]
        private static extern int SI_Open(uint index, ref IntPtr handle);

        [DllImport("SiUSBXp.dll")]
        private static extern int SI_Close(IntPtr handle);

        [DllImport("SiUSBXp.dll")]
        private static extern int SI_Write(IntPtr handle, byte[] buffer, uint count, ref uint written, IntPtr overlapped);

        [DllImport("SiUSBXp.dll")]
        private static extern int SI_Read(IntPtr handle, [Out] byte[] buffer, uint count, ref uint read, IntPtr overlapped);
    }
}
