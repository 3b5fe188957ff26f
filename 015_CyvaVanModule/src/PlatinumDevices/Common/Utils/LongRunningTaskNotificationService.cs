/*
 * Sends long-running-task and switch-to-hardware notifications for a device through a shared
 * static communicator. The Notify variants wait for the given delay and then send on a task
 * continuation, so they return at once. The send methods do nothing while Communicator is null.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared.DataSerialization.PlatinumDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Module.PlatinumDevices;
using CyvaVan.Module.PlatinumDevices.Common.Utils;
using System.Threading.Tasks;

namespace CyvaVan.Module.PlatinumDevices.Common.Utils
{
	internal static class LongRunningTaskNotificationService
	{
		public static IPlatinumDeviceCommunicator Communicator { get; set; }

		public static void Notify(DeviceInstance instanceKey, bool enable, int delay = 0)
		{
			Task.Delay(delay).ContinueWith(delegate
			{
				// Communicator is checked when the delayed send runs, not when Notify is called.
				SendNotification(instanceKey, enable);
			});
		}

		public static void SendNotification(DeviceInstance instanceKey, bool enable)
		{
			if (Communicator != null)
			{
				// The payload is a single byte, 1 to enable and 0 to disable.
				Communicator.SendVisitData(new DeviceCommunicationData[1] { new DeviceCommunicationData(instanceKey, PlatinumDevicePathTokenParser.Instance.CreateToken(PlatinumDeviceSensorType.NotifyLongRunningTask), new byte[1] { (byte)(enable ? 1u : 0u) }) });
			}
		}

		public static void NotifySwitchToHardwareCompeleted(DeviceInstance instanceKey, int delay = 0)
		{
			Task.Delay(delay).ContinueWith(delegate
			{
				SwitchToHardwareCompeleted(instanceKey);
			});
		}

		public static void SwitchToHardwareCompeleted(DeviceInstance instanceKey)
		{
			if (Communicator != null)
			{
				// This notification carries an empty payload.
				Communicator.SendVisitData(new DeviceCommunicationData[1] { new DeviceCommunicationData(instanceKey, PlatinumDevicePathTokenParser.Instance.CreateToken(PlatinumDeviceSensorType.SwitchToHardwareCompleted), new byte[0]) });
			}
		}
	}
}
