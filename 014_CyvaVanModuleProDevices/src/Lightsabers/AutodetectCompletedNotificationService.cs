/*
 * Sends a device's autodetect result to clients as a single one-byte item under the
 * AutodetectResult token, either right away or after a delay. Both paths go through the shared
 * static Communicator, which must be set beforehand. While it is null, notifications are dropped
 * without error.
 */
namespace CyvaVan.Module.ProDevices.Lightsabers
{
    using System.Threading.Tasks;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.ProDevices;
    using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
    using CyvaVan.Common.Shared.DataSerialization.ProDevices;
    using CyvaVan.Common.Shared.DevicesData;

    /// <summary>
    /// Notifies clients about autodetect completion
    /// </summary>
    internal static class AutodetectCompletedNotificationService
    {
        /// <summary>
        /// Shared by every caller in the process and set from outside this class.
        /// </summary>
        public static IProDeviceCommunicationProvider Communicator { get; set; }

        /// <summary>
        /// Notifies client about autodetect completion with delay
        /// </summary>
        /// <param name="instanceKey"></param>
        /// <param name="value"></param>
        /// <param name="delay"></param>
        public static void Notify(DeviceInstance instanceKey, byte value, int delay = 0)
        {
            // The call returns at once, and the send runs in a continuation after the delay, so
            // the caller never sees its errors. A delay of 0 still sends through the continuation.
            // Task.Delay treats -1 as an endless wait and throws for other negative values.
            Task.Delay(delay).ContinueWith((Task t) =>
            {
                SendNotification(instanceKey, value);
            });
        }

        /// <summary>
        /// Notifies clients immediately
        /// </summary>
        /// <param name="instanceKey"></param>
        /// <param name="value"></param>
        public static void SendNotification(DeviceInstance instanceKey, byte value)
        {
            if (Communicator != null)
            {
                // The result is wrapped as a one-element batch holding a one-byte payload.
                Communicator.SendVisitData(new[]
                    {
                        new DeviceCommunicationData(
                        instanceKey,
                        ProDevicePathTokenParser.Instance.CreateToken(ProDeviceSensorType.AutodetectResult),
                        new byte[] { value })
                    });
            }
        }
    }
}
