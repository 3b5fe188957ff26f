/*
 * Thrown by WriteData when SI_Write fails or writes fewer bytes than it was given.
 */
using System;

namespace SIUSBXpWrapper
{
    [Serializable]
    public class USBDeviceWriteException : USBDeviceException
    {
        #region Constructors

        public USBDeviceWriteException(USBCommandHandler.SI_RETURN_CODE code)
            : base(code)
        {
        }

        #endregion Constructors
    }
}
