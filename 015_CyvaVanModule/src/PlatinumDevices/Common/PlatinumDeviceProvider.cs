/*
 * Keeps a cache of devices keyed by HID device path. Each EnumerateDevices call lists the
 * Platinum-family HID devices that the sharing service allows, creates objects for new paths
 * through the factory, and disposes and drops devices whose paths disappeared. IgnoreWithTimeout
 * can hide one path from enumeration for two minutes. RemoveFromCache evicts a device and its
 * initial settings.
 */
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Module.PlatinumDevices.Common.Factories;
using CyvaVan.Module.PlatinumDevices.Common.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.DevicesSharing;
using CyvaVan.Module.Common.HID;
using HidSharp;

namespace CyvaVan.Module.PlatinumDevices.Common
{
	internal class PlatinumDeviceProvider : IPlatinumDeviceProvider, IPlatinumDeviceProviderBase
	{
		private const int IgnoreTimeoutMins = 2;

		private class UpdateIgnoreTimeout
		{
			public string DevicePath { get; private set; }
			public DateTime Timeout { get; private set; }

			public UpdateIgnoreTimeout(string devicePath)
			{
				DevicePath = devicePath;
				Timeout = DateTime.Now.AddMinutes(IgnoreTimeoutMins);
			}

			/// <summary>
			/// True for any other path, or for this path once two minutes have passed since
			/// creation.
			/// </summary>
			public bool CanBeUsed(string devicePath)
			{
				return DevicePath != devicePath || Timeout < DateTime.Now;
			}
		}

		private readonly Dictionary<string, IPlatinumDevice> devices = new Dictionary<string, IPlatinumDevice>();
		private readonly IPlatinumDeviceCommunicator communicator = null;
		private readonly IInitialDevicesSettingsMonitor initialDeviceMonitor;
		private UpdateIgnoreTimeout updateIgnoreTimeout = null;

		public PlatinumDeviceProvider(IPlatinumDeviceCommunicator communicator, IInitialDevicesSettingsMonitor initialDeviceMonitor)
		{
			this.communicator = communicator;
			this.initialDeviceMonitor = initialDeviceMonitor;
		}

		public IEnumerable<IPlatinumDevice> EnumerateDevices()
		{
			UpdateDevices();

			return GetDevices();
		}

		public IEnumerable<IPlatinumDevice> GetDevices()
		{
			return devices.Values.ToList();
		}

		public IPlatinumDevice GetDevice(string serial)
		{
			// Returns null when no cached device has this serial, because the default pair's Value
			// is null.
			return devices.FirstOrDefault(d => d.Value.InstanceKey.SerialNumber == serial).Value;
		}

		private void UpdateDevices()
		{
			List<HidDevice> allDevices = HidDeviceCachedProvider
				.GetDevices(HidDeviceCredentialsProvider.GetPlatinumFamilyCredentials())
				.Where(d => DevicesSharingService.Instance.IsAllowedToEnumerate(d.ProductID) && (updateIgnoreTimeout == null || updateIgnoreTimeout.CanBeUsed(d.DevicePath)))
				.ToList();

			var newDevices = allDevices.Where(ad => !devices.ContainsKey(ad.DevicePath)).ToList();
			// Paths that are in the cache but absent from the current HID list. A device hidden by
			// the ignore timeout counts as removed here and is disposed.
			var removedDevices = devices.Where(d => !allDevices.Any(ad => ad.DevicePath == d.Key)).ToList();

			foreach (var hidDevice in newDevices)
			{
				InitDevice(hidDevice);
			}

			foreach (var item in removedDevices)
			{
				devices[item.Key].Dispose();
				devices.Remove(item.Key);
				new CoolingLogger(item.Value.InstanceKey).Info("Device was disconnected");
			}
		}

		private IEnumerable<HidDevice> GetDevices(int Vid, int Pid)
		{
			return HidDeviceCachedProvider
					.GetDevices(Vid, Pid)
					.Where(d =>
						DevicesSharingService.Instance.IsAllowedToEnumerate(Pid)
							&&
						(updateIgnoreTimeout == null || updateIgnoreTimeout.CanBeUsed(d.DevicePath)))
					.ToList();
		}

		/// <summary>
		/// When the factory returns null the path stays uncached, so the factory is asked again on
		/// every later update.
		/// </summary>
		private void InitDevice(HidDevice hidDevice)
		{
			IPlatinumDevice iCDevice = PlatinumDeviceFactory.CreateDevice(hidDevice);
			if (iCDevice != null)
			{
				devices.Add(hidDevice.DevicePath, iCDevice);
			}
		}

		public IEnumerable<HidDevice> EnumerateBootloaders()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Initial settings are cleared even when the path was not in the cache.
		/// </summary>
		public void RemoveFromCache(string devicePath, CyvaVan.Common.DevicesDefinitions.Common.DeviceInstance deviceInstance)
		{
			if (devices.ContainsKey(devicePath))
			{
				var device = devices[devicePath];
				devices.Remove(devicePath);
				device.Dispose();
			}

			if (initialDeviceMonitor != null)
			{
				initialDeviceMonitor.RemoveInitialSettings(deviceInstance);
			}

		}

		/// <summary>
		/// Only one path is ignored at a time. A new call replaces the previous one and restarts
		/// the two-minute window.
		/// </summary>
		public void IgnoreWithTimeout(string devicePath)
		{
			updateIgnoreTimeout = new UpdateIgnoreTimeout(devicePath);
		}
	}
}
