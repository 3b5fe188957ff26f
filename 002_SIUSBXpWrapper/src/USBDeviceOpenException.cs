/*
 * Thrown by OpenDevice when SI_Open fails, keeping the code it returned.
 */
using System;

namespace SIUSBXpWrapper
{
    [Serializable]
    public class USBDeviceOpenException : USBDeviceException
    {
        #region Constructors

        public USBDeviceOpenException(USBCommandHandler.SI_RETURN_CODE code)
            : base(code)
        {
        }

        #endregion Constructors
    }
}
