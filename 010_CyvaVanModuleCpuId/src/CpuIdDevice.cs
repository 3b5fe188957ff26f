/*
 * Turns one SDK device index into DeviceCommunicationData entries. GetDeviceType maps the SDK's
 * class code to a CpuIdDeviceType by comparing it with the SDK's class constants. CollectData uses
 * that type to pick a SensorReadingStrategy, initializes it with the SDK and the index, and adds
 * one entry per reported sensor for the same DeviceInstance. The name entry is always added before
 * any sensor entries.
 */
using System;
using System.Collections.Generic;

using CyvaVan.Module.Common;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.CpuId;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.CpuId;

namespace CyvaVan.Module.CpuId
{
	internal class CpuIdDevice
	{
		public CpuIdDevice(ICpuIdRemote cpuidsdk, int index)
		{
			sdk = cpuidsdk;
			DeviceIndex = index;
		}


		public int DeviceIndex { get; private set; }

		public string GetDeviceName()
		{
			// A null name becomes empty, which makes CollectData skip the device.
			return (sdk.GetDeviceName(DeviceIndex) ?? String.Empty).Trim();
		}

		public CpuIdDeviceType GetDeviceType()
		{
			// The class code is cast to uint to match the type of the SDK's class constants.
			uint deviceClass = (uint)sdk.GetDeviceClass(DeviceIndex);

			if (deviceClass == sdk.ClassDeviceProcessor)
			{
				return CpuIdDeviceType.Processor;
			}

			if (deviceClass == sdk.ClassDeviceDrive)
			{
				return CpuIdDeviceType.Drive;
			}

			if (deviceClass == sdk.ClassDeviceDisplayAdapter)
			{
				return CpuIdDeviceType.DisplayAdapter;
			}

			if (deviceClass == sdk.ClassDeviceMainboard)
			{
				return CpuIdDeviceType.MainBoard;
			}

			return CpuIdDeviceType.Unsupported;
		}

		public void CollectData(IList<DeviceCommunicationData> collection)
		{
			string deviceName = this.GetDeviceName();

			CpuIdDeviceType deviceType = this.GetDeviceType();

			// Unnamed, unrecognized and display adapter devices add nothing to the collection.
			if (String.IsNullOrEmpty(deviceName) || deviceType == CpuIdDeviceType.Unsupported || deviceType == CpuIdDeviceType.DisplayAdapter)
			{
				return;
			}

			// The index string is the instance id, so device 2 becomes "2".
			DeviceInstance deviceInstance = new DeviceInstance("cpuid", "1b1c", DeviceIndex.ToString());

			DeviceCommunicationData devNameData = new DeviceCommunicationData(deviceInstance, CpuIdDevicePathTokenParser.Instance.CreateToken(deviceType, CpuIdDeviceSensorType.DeviceName), ByteDataSerializer.ConvertToBytes(deviceName));
			collection.Add(devNameData);

			SensorReadingStrategy readingStrategy = ChooseStrategy(deviceType);

			// Initialize has to run before CollectData so the strategy knows which SDK and device
			// to read.
			readingStrategy.Initialize(this.sdk, this.DeviceIndex);
			readingStrategy.CollectData((cpuIdDeviceType, sensorType, sensorName, sensorValue) => {

				DeviceCommunicationData dev = new DeviceCommunicationData(deviceInstance, CpuIdDevicePathTokenParser.Instance.CreateToken(cpuIdDeviceType, sensorType), ByteDataSerializer.ConvertWithName(sensorValue, sensorName));
				collection.Add(dev);
			});
		}

		private static SensorReadingStrategy ChooseStrategy(CpuIdDeviceType deviceType)
		{
			switch (deviceType)
			{
				case CpuIdDeviceType.Processor:
					return SensorReadingStrategy.Processor;

				case CpuIdDeviceType.Drive:
					return SensorReadingStrategy.Drive;

				case CpuIdDeviceType.MainBoard:
					return SensorReadingStrategy.MainBoard;

				default:
					// When called from CollectData this branch is never reached, because every
					// other type returns earlier.
					return SensorReadingStrategy.Empty;
			}
		}

		private ICpuIdRemote sdk;
	}
}
