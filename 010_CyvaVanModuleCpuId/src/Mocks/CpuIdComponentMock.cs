/*
 * Produces fixed fake readings for a sensor visitor without any SDK. Accept runs four device
 * builders in list order and gives each one its list position as the device index: a processor at
 * 0, a mainboard at 1, and drives at 2 and 3 with zero and two temperature sensors. Each builder
 * makes a DeviceCommunicationDataFactory for its DeviceInstance, adds a name entry and then values
 * from DeviationGenerator, and visits them as one array. When Enabled is false nothing is visited,
 * and the returned task is already complete.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.CpuId;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.CpuId;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Utils;

namespace CyvaVan.Module.CpuId.Mocks
{
	public class CpuIdComponentMock : ICpuIdComponent
	{
		/// <summary>
		/// Every fake device shares these identifiers, so instances differ only by their index.
		/// </summary>
		private DeviceDistinguishInfo info = new DeviceDistinguishInfo("cpuid", "1b1c");

		public bool Enabled { get; set; }

		public Task Accept(ISensorVisitor visitor)
		{
			List<Action<ISensorVisitor, int>> devicesData = new List<Action<ISensorVisitor, int>>
			{
				this.DoVisitProcessor,
				this.DoVisitBoard,
				(s, i) => { this.DoVisitDrive(s, i, 0); },
				(s, i) => { this.DoVisitDrive(s, i, 2); },
			};

			if (this.Enabled)
			{
				for (int i = 0; i < devicesData.Count; i++)
				{
					// The list position becomes the instance id, so reordering the list changes
					// which index each device gets.
					devicesData[i](visitor, i);
				}
			}

			return Task.FromResult<object>(null);
		}

		private void DoVisitProcessor(ISensorVisitor visitor, int index)
		{
			CpuIdDeviceType deviceType = CpuIdDeviceType.Processor;
			DeviceInstance deviceInstance = new DeviceInstance(this.info, index.ToString());

			const int CORES_COUNT = 12;

			var dataCreator = new DeviceCommunicationDataFactory(deviceInstance, CpuIdDevicePathTokenParser.Instance);
			List<DeviceCommunicationData> readings = new List<DeviceCommunicationData>();

			readings.Add(dataCreator.CreateData("TestProcessorName", CpuIdDeviceSensorType.DeviceName, deviceType));

			// Twelve cores, each with a temperature and a load, give 24 readings plus the name, 25
			// entries in all.
			for (int i = 1; i <= CORES_COUNT; i++)
			{
				string coreName = string.Format("Core #{0}", i);

				readings.Add(dataCreator.CreateDataWithName((float)DeviationGenerator.Generate(42.2, 0.1), coreName, CpuIdDeviceSensorType.Temperature, deviceType));

				readings.Add(dataCreator.CreateDataWithName((float)DeviationGenerator.Generate(12, 0.1), coreName, CpuIdDeviceSensorType.Load, deviceType));
			}

			visitor.Visit(readings.ToArray());
		}

		private void DoVisitBoard(ISensorVisitor visitor, int index)
		{
			CpuIdDeviceType deviceType = CpuIdDeviceType.MainBoard;
			DeviceInstance deviceInstance = new DeviceInstance(this.info, index.ToString());

			const int FAN_COUNT = 2;

			var dataCreator = new DeviceCommunicationDataFactory(deviceInstance, CpuIdDevicePathTokenParser.Instance);
			List<DeviceCommunicationData> readings = new List<DeviceCommunicationData>();

			readings.Add(dataCreator.CreateData("Test ASUSTeK COMPUTER INC. H81M-PLUS", CpuIdDeviceSensorType.DeviceName, deviceType));

			for (int i = 1; i <= FAN_COUNT; i++)
			{
				string fanName = string.Format("Fan #{0}", i);

				readings.Add(dataCreator.CreateDataWithName((float)DeviationGenerator.Generate(2000, 0.1), fanName, CpuIdDeviceSensorType.Fan, deviceType));
			}

			visitor.Visit(readings.ToArray());
		}

		private void DoVisitDrive(ISensorVisitor visitor, int index, int sensorsCount)
		{
			// The name includes the index, for example "TestDrive3".
			string driveName = "TestDrive" + index;
			CpuIdDeviceType driveType = CpuIdDeviceType.Drive;
			DeviceInstance driveInstance = new DeviceInstance(this.info, index.ToString());

			var dataCreator = new DeviceCommunicationDataFactory(driveInstance, CpuIdDevicePathTokenParser.Instance);

			List<DeviceCommunicationData> readings = new List<DeviceCommunicationData>();

			readings.Add(dataCreator.CreateData(driveName, CpuIdDeviceSensorType.DeviceName, driveType));

			// With a count of zero the loop is skipped, so the drive at index 2 sends only its
			// name.
			for (int i = 1; i <= sensorsCount; i++)
			{
				readings.Add(dataCreator.CreateDataWithName((float)DeviationGenerator.Generate(20, 0.1), string.Format("Temp #{0}", i), CpuIdDeviceSensorType.Temperature, driveType));
			}

			visitor.Visit(readings.ToArray());
		}
	}
}
