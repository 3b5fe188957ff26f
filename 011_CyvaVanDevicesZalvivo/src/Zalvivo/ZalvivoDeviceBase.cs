/*
 * Drives a Zalvivo device's fan from temperature data and records its model. The constructor wires
 * a sensor reader and a controller writer to one communication handle. Fan power is set along two
 * paths: curves carried in received external-temperature data, and the group's custom fan curve
 * applied during UpdateInfo. A static per-instance flag, set by SetAllFans100Percents, stops both
 * paths while it is true.
 */
using CyvaVan.Devices.Zalvivo.Interface;
using System;
using System.Linq;
using System.Threading.Tasks;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Flextronics;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.Zalvivo;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common;

namespace CyvaVan.Devices.Zalvivo.Zalvivo
{
	public class ZalvivoDeviceBase : IZalvivoDevice
	{
		/// <summary>
		/// Static, so it is shared by every device of this class and its subclasses and keyed by
		/// DeviceInstance; missing entries read as false.
		/// </summary>
		protected static CustomStateStorage<bool> flags = new CustomStateStorage<bool>();

		protected readonly ZalvivoSensorsReader sensorReader;

		protected readonly ZalvivoControllerWriter controllerWriter;

		protected readonly ICommunicationHandle communicationHandle;

		protected readonly DeviceInstance instance;

		protected string model;

		public string Model => model;

		public DeviceInstance Instance => instance;

		public ISensorReader SensorReader => sensorReader;

		public IControllerWriter ControllerWriter => controllerWriter;

		protected ZalvivoDeviceBase(ICommunicationHandle handle, DeviceInstance instance)
		{
			this.instance = instance;
			communicationHandle = handle;
			// Reader and writer share the one handle, so Dispose ends both.
			sensorReader = new ZalvivoSensorsReader(handle);
			controllerWriter = new ZalvivoControllerWriter(handle);
		}

		public void Dispose()
		{
			communicationHandle.Dispose();
		}

		public virtual async Task UpdateInfo(IGroupsService groupsService)
		{
			await UpdateExternalTemperature(groupsService);
		}

		public void SetAllFans100Percents(bool value)
		{
			// This only records the flag; no fan command is sent here.
			flags.Add(instance, value);
		}

		public async Task ProcessExternalTemperatureData(DeviceCommunicationData data)
		{
			// Only tokens whose external-temperature setting is Fan drive the fan from received data;
			// others are ignored, and so is all data while forced full speed holds.
			if (FlextronicsPathTokenParser.Instance.GetEnumValue<ExternalTemperatureSetting>(data.DevicePathToken) != ExternalTemperatureSetting.Fan || flags.Get(instance, defaultValue: false))
			{
				return;
			}
			try
			{
				// Data layout is: byte 2 is the current temperature, bytes 3–8 are six temperature
				// points, and bytes 9–14 are six matching power points. Data shorter than 15 bytes
				// throws in Array.Copy, the catch swallows it, and no power is written.
				byte currentTemperature = data.Data[2];
				byte[] temperaturePoints = new byte[6];
				byte[] powerPoints = new byte[6];
				Array.Copy(data.Data, 3, temperaturePoints, 0, 6);
				Array.Copy(data.Data, 9, powerPoints, 0, 6);
				int[] temperatures = (from t in temperaturePoints
					select (int)t).ToArray();
				int[] powers = (from f in powerPoints
					select (int)f).ToArray();
				int power = TwoArraysInterpolationHelper.Interpolate(temperatures, powers, currentTemperature);
				// Only the low byte is sent, so for example 300 becomes 44.
				await controllerWriter.SetFanPower((byte)(power & 0xFF));
			}
			catch (Exception)
			{
			}
		}

		protected async Task UpdateModel()
		{
			// Model stays null until this call completes.
			model = await SensorReader.GetDeviceModel();
		}

		private async Task UpdateExternalTemperature(IGroupsService groupsService)
		{
			if (groupsService == null)
			{
				return;
			}
			SensorInstance deviceSensorInstance = new SensorInstance(instance, "Fan");
			GroupSetting groupSetting = groupsService.GetGroupSetting(deviceSensorInstance);
			if (groupSetting == null || flags.Get(instance, defaultValue: false))
			{
				return;
			}
			ConfigurableFanSetting fanSettings = groupsService.Settings.GetFanSettings(deviceSensorInstance);
			if (!(fanSettings == null))
			{
				FlextronicsFanModeType zalvivoFanModeType = ConfigurableFanModeHelper.ConvertToFlextronicsFanMode(fanSettings.FanMode);
				// Only Custom mode writes power here; other modes send nothing.
				if (zalvivoFanModeType == FlextronicsFanModeType.Custom)
				{
					double groupTemperature = groupsService.GetGroupTemperature(groupSetting.Temp);
					CoolerFanProfile.SetPoints sets = fanSettings.CustomModeSettings.ToSetPoints();
					int value = sets.Interpolate(groupTemperature);
					// The group's temperature is mapped through the user's custom curve and masked
					// to one byte, as in ProcessExternalTemperatureData.
					await controllerWriter.SetFanPower((byte)(value & 0xFF));
				}
			}
		}
	}
}
