/*
 * Exception types for device failures, all derived from ZalvivoException so that callers can catch
 * them together; only the ACK variant carries data.
 */
using System;

namespace CyvaVan.Devices.Zalvivo.Core
{
    /// <summary>
    /// The protected constructor means this type can only be created through a subclass.
    /// </summary>
    public abstract class ZalvivoException : Exception
    {

        protected ZalvivoException()
        {
        }
    }

    public class ZalvivoDataReadException : ZalvivoException
    {
        public ZalvivoDataReadException()
        {
        }
    }

    public class ZalvivoACKException : ZalvivoException
    {
        /// <summary>
        /// The status that failed the check, which can be any value other than OK. WriteWhileBusy
        /// never throws with BUSY, but WriteAndValidate can.
        /// </summary>
        public ZalvivoACKStatus Status { get; set; }

        public ZalvivoACKException(ZalvivoACKStatus status)
        {
            Status = status;
        }
    }

    public class ZalvivoNotSupportedDeviceException : ZalvivoException
    {
        public ZalvivoNotSupportedDeviceException()
        {
        }
    }

    public class FlextronicsMaxTriesCountExceeded : ZalvivoException
    {
        public FlextronicsMaxTriesCountExceeded()
        {
        }

    }

    public class FlextonicsDeviceNotFoundException : ZalvivoException
    {
        public FlextonicsDeviceNotFoundException()
        {
        }

    }

}
