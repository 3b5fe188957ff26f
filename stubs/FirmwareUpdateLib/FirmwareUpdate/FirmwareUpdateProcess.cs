// Stand-in for the vendor firmware-update library (FirmwareUpdateLib): the block transfer that the
// Barbuda and Antigua update processes share. It sends the image through the IHidCommunication it is
// handed, one block per report, and reports progress; the device checks the blocks and the checksum.
namespace FirmwareUpdateLib.FirmwareUpdate
{
    using System;
    using System.IO;
    using CyvaVan.Common.Shared.Communication;

    /// <summary>
    /// Progress of an update in percent, 0 to 100.
    /// </summary>
    public class ProgressChangedEventArgs : EventArgs
    {
        public ProgressChangedEventArgs(int percents)
        {
            this.Percents = percents;
        }

        public int Percents { get; private set; }
    }

    /// <summary>
    /// The ways an update can fail.
    /// </summary>
    public enum FirmwareUpdateFailure
    {
        FileNotFound,
        EmptyImage,
        ConnectionFailed,
        WriteFailed,
        NoResponse,
        CommandRejected,
        VerifyFailed,
    }

    /// <summary>
    /// Report layout, written after the report id 0: [command][payload]. The bootloader answers
    /// [report id][status], status 0 meaning accepted.
    /// Start: [0x01][image length, 4 bytes big-endian]; Block: [0x02][offset, 4 bytes big-endian][length][data];
    /// Finish: [0x03][sum of all image bytes, 4 bytes big-endian].
    /// </summary>
    public abstract class FirmwareUpdateProcess
    {
        public const byte CommandStart = 0x01;
        public const byte CommandBlock = 0x02;
        public const byte CommandFinish = 0x03;
        public const int ReportLength = 65;

        private readonly IHidCommunication communication;
        private readonly string fileName;

        protected FirmwareUpdateProcess(IHidCommunication communication, string fileName)
        {
            this.communication = communication;
            this.fileName = fileName;
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// Data bytes carried by one block report.
        /// </summary>
        protected abstract int BlockSize { get; }

        protected abstract Exception CreateException(FirmwareUpdateFailure failure);

        public void UpdateFirmware()
        {
            if (!File.Exists(this.fileName))
            {
                throw this.CreateException(FirmwareUpdateFailure.FileNotFound);
            }

            var image = File.ReadAllBytes(this.fileName);
            if (image.Length == 0)
            {
                throw this.CreateException(FirmwareUpdateFailure.EmptyImage);
            }

            if (!this.communication.OpenConnection())
            {
                throw this.CreateException(FirmwareUpdateFailure.ConnectionFailed);
            }

            try
            {
                this.OnProgressChanged(0);
                this.Send(CommandStart, ToBigEndian((uint)image.Length));

                uint sum = 0;
                for (var offset = 0; offset < image.Length; offset += this.BlockSize)
                {
                    var length = Math.Min(this.BlockSize, image.Length - offset);
                    var payload = new byte[5 + length];
                    Array.Copy(ToBigEndian((uint)offset), payload, 4);
                    payload[4] = (byte)length;
                    Array.Copy(image, offset, payload, 5, length);
                    for (var i = 0; i < length; i++)
                    {
                        sum += image[offset + i];
                    }

                    this.Send(CommandBlock, payload);
                    // 100 is reported only once the device has accepted the whole image.
                    this.OnProgressChanged((offset + length) * 99 / image.Length);
                }

                this.Send(CommandFinish, ToBigEndian(sum), FirmwareUpdateFailure.VerifyFailed);
                this.OnProgressChanged(100);
            }
            finally
            {
                this.communication.CloseConnection();
            }
        }

        private void Send(byte command, byte[] payload, FirmwareUpdateFailure rejected = FirmwareUpdateFailure.CommandRejected)
        {
            var report = new byte[ReportLength];
            report[1] = command;
            Array.Copy(payload, 0, report, 2, payload.Length);
            if (!this.communication.WriteData(report))
            {
                throw this.CreateException(FirmwareUpdateFailure.WriteFailed);
            }

            var reply = this.communication.ReadData();
            if (reply == null || reply.Length < 2)
            {
                throw this.CreateException(FirmwareUpdateFailure.NoResponse);
            }

            if (reply[1] != 0)
            {
                throw this.CreateException(rejected);
            }
        }

        private void OnProgressChanged(int percents)
        {
            this.ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(percents));
        }

        private static byte[] ToBigEndian(uint value)
        {
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }
    }
}
