// Stand-in for the vendor firmware-update library (FirmwareUpdateLib): the Antigua-family update
// process and its exception.
namespace FirmwareUpdateLib.Antigua
{
    using System;
    using CyvaVan.Common.Shared.Communication;
    using FirmwareUpdateLib.FirmwareUpdate;

    public class AntiguaFirmwareUpdateProcess : FirmwareUpdateProcess
    {
        public AntiguaFirmwareUpdateProcess(IHidCommunication communication, string fileName)
            : base(communication, fileName)
        {
        }

        protected override int BlockSize => 48;

        protected override Exception CreateException(FirmwareUpdateFailure failure)
        {
            return new AntiguaUpdateException(failure);
        }
    }

    public class AntiguaUpdateException : Exception
    {
        public AntiguaUpdateException(FirmwareUpdateFailure exceptionType)
            : base("Firmware update failed: " + exceptionType)
        {
            this.ExceptionType = exceptionType;
        }

        public FirmwareUpdateFailure ExceptionType { get; private set; }
    }
}
