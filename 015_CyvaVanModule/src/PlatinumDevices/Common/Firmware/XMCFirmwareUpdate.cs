using System;
using System.IO;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Module.Common.HID;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Utils;
using HidSharp;

namespace CyvaVan.Module.PlatinumDevices.Common.Firmware
{
    /// <summary>
    /// Uploads a firmware image to the XMC controller of a cooler through its bootloader, over the
    /// cooler's own HID link. The device is told first (StateChanged Start: polling stops and the
    /// LEDs are cleared), then its sequence is held while the bootloader takes the image:
    /// Enter (image length), Erase, Program blocks of up to BlockSize bytes at rising addresses,
    /// and Run with the image's CRC-8, which the bootloader verifies before it starts the new
    /// firmware. Each frame is answered with one of FirmwareUpdateCodes. Afterwards the device
    /// re-reads its protocol and writes its settings back (PostUpdate), and Success or Fail ends
    /// the update.
    /// </summary>
    internal class XMCFirmwareUpdate
    {
        internal const byte BlockTypeEnter = 0x01;
        internal const byte BlockTypeErase = 0x02;
        internal const byte BlockTypeProgram = 0x03;
        internal const byte BlockTypeRun = 0x04;

        /// <summary>
        /// Data bytes per Program frame: the frame holds type, address (4), count, data and the
        /// CRC in its last byte.
        /// </summary>
        internal const int BlockSize = 56;

        private const int ReplyTimeoutMs = 3000;

        private const string Tag = "XMC";

        private readonly PlatinumDeviceProvider devicesProvider;
        private readonly Action<string, string> notifyDebug;
        private readonly Action<Exception> notifyException;

        public XMCFirmwareUpdate(PlatinumDeviceProvider devicesProvider, Action<string, string> notifyDebug, Action<Exception> notifyException)
        {
            this.devicesProvider = devicesProvider;
            this.notifyDebug = notifyDebug;
            this.notifyException = notifyException;
        }

        public event EventHandler<FirmwareUpdateEventArgs> StateChanged;

        /// <summary>
        /// Runs the whole upload on the calling thread; the outcome is reported through StateChanged.
        /// </summary>
        public void Upload(DeviceInstance instanceKey, string path)
        {
            IPlatinumDevice device = devicesProvider.GetDevice(instanceKey.SerialNumber);
            HidDevice hidDevice = FindHidDevice(instanceKey);
            if (device == null || hidDevice == null)
            {
                notifyDebug(Tag, string.Format("Update interrupted: {0} ({1})", FirmwareInterruptedState.DeviceNotFound, instanceKey));
                OnStateChanged(instanceKey, FirmwareUpdateState.Fail, 0);
                return;
            }

            byte[] image;
            try
            {
                image = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                notifyException(e);
                OnStateChanged(instanceKey, FirmwareUpdateState.Fail, 0);
                return;
            }

            notifyDebug(Tag, string.Format("Uploading {0} ({1} bytes) to {2}", path, image.Length, instanceKey));
            OnStateChanged(instanceKey, FirmwareUpdateState.Start, 0);
            LongRunningTaskNotificationService.SendNotification(instanceKey, true);

            bool success = false;
            int atomicId = device.PrepareForUpdate();
            try
            {
                using (HidStream stream = hidDevice.Open())
                {
                    stream.ReadTimeout = ReplyTimeoutMs;
                    stream.WriteTimeout = ReplyTimeoutMs;
                    Transfer(stream, instanceKey, image);
                }

                device.PostUpdate(atomicId);
                success = true;
                notifyDebug(Tag, "Update completed");
            }
            catch (Exception e)
            {
                notifyDebug(Tag, string.Format("Update interrupted: {0}", FirmwareInterruptedState.Failed));
                notifyException(e);
            }
            finally
            {
                device.EndSequence(atomicId);
                LongRunningTaskNotificationService.SendNotification(instanceKey, false);
            }

            OnStateChanged(instanceKey, success ? FirmwareUpdateState.Success : FirmwareUpdateState.Fail, success ? 100 : 0);
        }

        private void Transfer(HidStream stream, DeviceInstance instanceKey, byte[] image)
        {
            byte[] frame = NewFrame(BlockTypeEnter);
            WriteUInt32(frame, 1, (uint)image.Length);
            Exchange(stream, frame, FirmwareUpdateCodes.Success);

            Exchange(stream, NewFrame(BlockTypeErase), FirmwareUpdateCodes.ErasingSuccess);

            for (int address = 0; address < image.Length; address += BlockSize)
            {
                // The share written before this block; 100 stands for the finished update.
                OnStateChanged(instanceKey, FirmwareUpdateState.Progress, address * 100 / image.Length);
                int count = Math.Min(BlockSize, image.Length - address);
                frame = NewFrame(BlockTypeProgram);
                WriteUInt32(frame, 1, (uint)address);
                frame[5] = (byte)count;
                Buffer.BlockCopy(image, address, frame, 6, count);
                Exchange(stream, frame, FirmwareUpdateCodes.Success);
            }

            frame = NewFrame(BlockTypeRun);
            frame[1] = Crc8Ccitt.Checksum(image, 0, image.Length);
            Exchange(stream, frame, FirmwareUpdateCodes.Success);
        }

        private static byte[] NewFrame(byte blockType)
        {
            var frame = new byte[Constants.PacketLenght];
            frame[0] = blockType;
            return frame;
        }

        /// <summary>
        /// Sends one frame (after the report id 0, with the CRC-8 of bytes 1..62 in its last byte)
        /// and reads the bootloader's answer; any other code than the expected one stops the upload.
        /// </summary>
        private static void Exchange(HidStream stream, byte[] frame, FirmwareUpdateCodes expected)
        {
            frame[frame.Length - 1] = Crc8Ccitt.Checksum(frame, 1, frame.Length - 2);

            var report = new byte[frame.Length + 1];
            Buffer.BlockCopy(frame, 0, report, 1, frame.Length);
            stream.Write(report);

            byte[] reply = stream.Read();
            var code = (FirmwareUpdateCodes)reply[1];
            if (code != expected)
            {
                throw new IOException(string.Format("Bootloader answered block 0x{0:X2} with {1} (0x{2:X2})", frame[0], code, (byte)code));
            }
        }

        private static void WriteUInt32(byte[] frame, int offset, uint value)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(value), 0, frame, offset, 4);
        }

        /// <summary>
        /// The HID device of the cooler: same ids, and the serial the module derives from the third
        /// '#' field of the device path.
        /// </summary>
        private static HidDevice FindHidDevice(DeviceInstance instanceKey)
        {
            int vid = Convert.ToInt32(instanceKey.DeviceTypeInfo.Vid, 16);
            int pid = Convert.ToInt32(instanceKey.DeviceTypeInfo.Pid, 16);
            return HidDeviceCachedProvider.GetDevices(vid, pid).FirstOrDefault(d =>
            {
                string[] parts = (d.DevicePath ?? string.Empty).Split('#');
                string serial = parts.Length > 2 ? parts[2] : d.DevicePath;
                return serial == instanceKey.SerialNumber;
            });
        }

        private void OnStateChanged(DeviceInstance instanceKey, FirmwareUpdateState state, int percent)
        {
            var handler = StateChanged;
            if (handler != null)
            {
                handler(this, new FirmwareUpdateEventArgs(instanceKey, state, percent));
            }
        }
    }
}
