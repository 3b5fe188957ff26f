// Stand-in for the vendor firmware-update library (FirmwareUpdateLib): the Barbuda-family update
// process and its exception.
namespace FirmwareUpdateLib.Barbuda
{
    using System;
    using CyvaVan.Common.Shared.Communication;
    using FirmwareUpdateLib.FirmwareUpdate;

    public class BarbudaFirmwareUpdateProcess : FirmwareUpdateProcess
    {
        public BarbudaFirmwareUpdateProcess(IHidCommunication communication, string fileName)
            : base(communication, fileName)
        {
        }

        protected override int BlockSize => 32;

        protected override Exception CreateException(FirmwareUpdateFailure failure)
        {
            return new FirmwareUpdateException((FirmwareUpdateException.ErrorCode)failure);
        }
    }

    public class FirmwareUpdateException : Exception
    {
        public enum ErrorCode
        {
            FileNotFound,
            EmptyImage,
            ConnectionFailed,
            WriteFailed,
            NoResponse,
            CommandRejected,
            VerifyFailed,
        }

        public FirmwareUpdateException(ErrorCode error)
            : base("Firmware update failed: " + error)
        {
            this.Error = error;
        }

        public ErrorCode Error { get; private set; }
    }
}
