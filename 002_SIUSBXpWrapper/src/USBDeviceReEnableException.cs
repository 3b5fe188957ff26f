/*
 * Exception that carries only a text message, with no SI_RETURN_CODE, unlike the
 * USBDeviceException subclasses.
 */
using System;

namespace SIUSBXpWrapper
{
    [Serializable]
    public class USBDeviceReEnableException : Exception
    {
        #region Constructors

        public USBDeviceReEnableException(String msg)
            : base(msg)
        {
        }

        #endregion Constructors
    }
}
