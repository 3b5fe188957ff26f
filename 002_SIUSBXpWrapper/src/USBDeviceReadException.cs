/*
 * Thrown by ReceiveData when SI_Read returns a code other than success.
 */
using System;

namespace SIUSBXpWrapper
{
    [Serializable]
    public class USBDeviceReadException : USBDeviceException
    {
        #region Constructors

        public USBDeviceReadException(USBCommandHandler.SI_RETURN_CODE code)
            : base(code)
        {
        }

        #endregion Constructors
    }
}
