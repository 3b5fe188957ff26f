/*
 * Thrown by LowLevelDeviceCommandHandler.CloseDevice when SI_Close returns a code other than
 * success.
 */
using System;

namespace SIUSBXpWrapper
{
    [Serializable]
    public class USBDeviceCloseException : USBDeviceException
    {
        #region Constructors

        public USBDeviceCloseException(USBCommandHandler.SI_RETURN_CODE code)
            : base(code)
        {
        }

        #endregion Constructors
    }
}
