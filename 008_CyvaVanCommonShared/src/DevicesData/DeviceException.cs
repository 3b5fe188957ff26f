/*
 * Wraps a failure raised while working on one device.
 */
using System;

namespace CyvaVan.Common.Shared.DevicesData
{
    public class DeviceException : Exception
    {
        /// <summary>
        /// Private, so instances are created only through Create.
        /// </summary>
        private DeviceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public static DeviceException Create<T>(T device, Exception ex)
        {
            // The message includes the device's ToString and the error text, and the original
            // exception stays as the inner exception.
            return new DeviceException(string.Format("Device crashes. Device: {0} Error: {1}", device.ToString(), ex.Message), ex);
        }
    }
}
