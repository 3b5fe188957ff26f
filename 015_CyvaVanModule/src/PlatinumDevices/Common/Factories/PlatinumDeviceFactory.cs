/*
 * Builds a device object from a HID device. It derives an instance key from the vendor ID, the
 * product ID and the device path, then picks a device class by product ID. An unknown vendor or
 * product ID yields null.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Module.PlatinumDevices.CujoCooler;
using CyvaVan.Module.PlatinumDevices.PlatinumCooler;
using CyvaVan.Module.PlatinumDevices.PlatinumSECooler;
using CyvaVan.Module.PlatinumDevices.PlatinumXTCooler;
using CyvaVan.Module.PlatinumDevices.PlatinumXTH150iCooler;
using CyvaVan.Module.PlatinumDevices.Tamriel.TamrielCooler;
using CyvaVan.Module.PlatinumDevices.Tamriel.TamrielH150iCooler;
using CyvaVan.Module.Common;
using HidSharp;

namespace CyvaVan.Module.PlatinumDevices.Common.Factories
{
	internal static class PlatinumDeviceFactory
	{
		public static IPlatinumDevice CreateDevice(HidDevice hidDevice)
		{
			DeviceInstance key = GenerateInstanceKey(hidDevice);
			DeviceDistinguishInfo deviceTypeInfo = key.DeviceTypeInfo;
			// IDs are compared as four-digit lowercase hex strings, so this literal must match the
			// format produced in GenerateInstanceKey.
			if (deviceTypeInfo.Vid != "1b1c")
			{
				return null;
			}
			switch (key.DeviceTypeInfo.Pid)
			{
				case "0c18":
				case "0c17":return PlatinumCoolerDevice.Create(key, hidDevice);
				case "0c19":return PlatinumSECoolerDevice.Create(key, hidDevice);
				case "0c29":
				case "0c20":
				case "0c21":
				case "0c30":
				case "0c2d":
				case "0c2e":return PlatinumXTCoolerDevice.Create(key, hidDevice);
				case "0c22":
				case "0c2f":return H150iXTCoolerDevice.Create(key, hidDevice);
				case "0c34":
				case "0c35":
				case "0c36":return TamrielCoolerDevice.Create(key, hidDevice);
				case "0c37":return TamrielH150iCoolerDevice.Create(key, hidDevice);
				case "0c40":return WhiterunCoolerDevice.Create(key, hidDevice);
				case "0c41":return WhiterunH150iCoolerDevice.Create(key, hidDevice);

				// This product is created only while CpuIdRemoteProvider.IsAlive is true.
				// Otherwise the break leads to return null, and because null results are not
				// cached, a later enumeration offers the device again.
				case "0c14":
					if (CpuIdRemoteProvider.IsAlive)
					{
						return CujoCoolerDevice.Create(key, hidDevice);
					}

					break;
					
				default:
				return null;
			}
			return null;
		}

		private static DeviceInstance GenerateInstanceKey(HidDevice hidDevice)
		{
			int productID = hidDevice.ProductID;
			// For example, a ProductID of 3095 becomes "0c17".
			return new DeviceInstance(info: new DeviceDistinguishInfo(productID.ToString("X4").ToLowerInvariant(), hidDevice.VendorID.ToString("X4").ToLowerInvariant()), serial: GetFakeSerialFromDevicePath(hidDevice.DevicePath));
		}

		/// <summary>
		/// Uses the third '#'-separated segment of the path, so "a#b#c#d" gives "c". A null or
		/// empty path, or one with fewer than three segments, is returned unchanged.
		/// </summary>
		private static string GetFakeSerialFromDevicePath(string devicePath)
		{
			string result = devicePath;
			if (!string.IsNullOrEmpty(devicePath))
			{
				string[] array = devicePath.Split('#');
				if (array.Length > 2)
				{
					result = array[2];
				}
			}
			return result;
		}
	}
}
