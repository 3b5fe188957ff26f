/*
 * Base exception that carries the SI_RETURN_CODE; its constructor is protected, so only subclasses
 * are created, and the message is the default Exception message.
 */
using System;

namespace SIUSBXpWrapper
{
    [Serializable]
    public class USBDeviceException : Exception
    {
        #region Constructors

        protected USBDeviceException(USBCommandHandler.SI_RETURN_CODE code)
        {
            this.ErrorCode = code;
        }

        #endregion Constructors

        #region Properties

        public USBCommandHandler.SI_RETURN_CODE ErrorCode { get; private set; }

        #endregion Properties
    }
}
