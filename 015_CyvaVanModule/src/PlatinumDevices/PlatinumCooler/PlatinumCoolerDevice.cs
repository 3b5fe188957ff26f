using System;
using System.Collections.Generic;
using System.Linq;
using DeviceCommunicationData = CyvaVan.Common.Shared.DevicesData.DeviceCommunicationData;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.DataSerialization.PlatinumDevices;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using HidSharp;
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumCooler.Led.Hardware;

namespace CyvaVan.Module.PlatinumDevices.PlatinumCooler
{
	internal class PlatinumCoolerDevice : PlatinumDevice
	{
		#region Static
		public static PlatinumCoolerDevice Create(DeviceInstance deviceInstance, HidDevice hidDevice)
		{
			var processor = new PlatinumCoolerDataProcessor(deviceInstance, hidDevice);
			var helper = new PlatinumCoolerDataHelper(processor, deviceInstance);

			return new PlatinumCoolerDevice(deviceInstance, hidDevice, processor, helper);
		}
		#endregion

		#region Properties

		public new PlatinumCoolerDataHelper DataHelper
		{
			get
			{
				return dataHelper as PlatinumCoolerDataHelper;
			}
		}

		public new PlatinumCoolerDataProcessor Processor
		{
			get
			{
				return processor as PlatinumCoolerDataProcessor;
			}
		}
		#endregion

		#region

		public PlatinumCoolerDevice(DeviceInstance deviceInstance, HidDevice hidDevice, PlatinumCoolerDataProcessor processor, PlatinumDeviceDataHelper helper)
			: base(deviceInstance, hidDevice, processor, helper)
		{
			
		}
		#endregion

		#region DeviceCommunicationData
		protected override IEnumerable<DeviceCommunicationData> GetDeviceData(IncomingStateSettings settings)
		{
			foreach (var data in base.GetDeviceData(settings))
				yield return data;

			if (settings != null)
				yield return dataFactory.CreateData(settings.FailSafeState, PlatinumDeviceSensorType.FailSafeState);
		}
		#endregion
		#region Control data

		/// <summary>
		/// Processes arrived data
		/// </summary>
		/// <param name="communicationData"></param>
		public override void ProcessControlData(DeviceCommunicationData communicationData, IPlatinumDeviceProvider devicesProvider)
		{
			//return if the device was disposed or is in firmware update state
			if (isDisposed) return;
			// Commands that arrive during a firmware update are dropped, not queued.
			if (isInFirmwareUpdate) return;

			var commandType = PlatinumDevicePathTokenParser.Instance.GetEnumValue<PlatinumDeviceCommandType>(communicationData.DevicePathToken);
			var value = communicationData.Data;

			switch (commandType)
			{
				case PlatinumDeviceCommandType.PumpChange:
					SetPumpMode((PlatinumDevicePumpMode)value[0]);
					break;

				case PlatinumDeviceCommandType.FanSafetyTable:
					//This method does not save them on EEPROM, it just changes in RAM and once device boots it loads EEPROM data.
					DataHelper.SetFanSafetyProfile(value[0], value[1], value[2], value[3]);
					break;

				case PlatinumDeviceCommandType.FanSafety:
					break;
				case PlatinumDeviceCommandType.FanChange:
					var fanIndexType = (PlatinumDeviceFanIndexType)value[0];
					FanMode mode;
					// Only a value of 0 means internal temperature; any other value selects
					// external.
					if (value[1] == 0) mode = FanMode.DefaultUsingInternalTemp; else mode = FanMode.DefaultUsingExternalTemp;

					// The payload is index, sensor, then 7 bytes for one series at offset 2 and 7
					// bytes for the other at offset 9, 16 bytes in all.
					var settings =  new FanCurveSettings((FanIndexType)fanIndexType,
							   value.Skip(2).Take(7).ToArray(),
							   value.Skip(9).Take(7).ToArray()
						);
					//This method does not save them on EEPROM, it just changes in RAM and once device boots it loads EEPROM data.
					DataHelper.SetFanCustomCurveMode(fanIndexType, mode, settings);
					break;

				case PlatinumDeviceCommandType.FanZeroRpm:
					break;
				case PlatinumDeviceCommandType.FanFixedRpm:
					//This method does not save them on EEPROM, it just changes in RAM and once device boots it loads EEPROM data.
					DataHelper.SetFanMode((PlatinumDeviceFanIndexType)value[0], FanMode.FixedRPM, 0, BitConverter.ToUInt16(value, 1));
					break;

				case PlatinumDeviceCommandType.FanFixed:
					//This method does not save them on EEPROM, it just changes in RAM and once device boots it loads EEPROM data.
					DataHelper.SetFanMode((PlatinumDeviceFanIndexType)value[0], FanMode.FixedPWM, value[1], 0);
					break;

				case PlatinumDeviceCommandType.FanFixPWMWithFailsafe:
					//This method does not save them on EEPROM, it just changes in RAM and once device boots it loads EEPROM data.
					DataHelper.SetFanMode((PlatinumDeviceFanIndexType)value[0], FanMode.FixedPWMWithFallback, value[1], 0);
					break;

				case PlatinumDeviceCommandType.DirectLed:
					DataHelper.HandleDirectLedFrame(value);
					break;
				case PlatinumDeviceCommandType.HardwareLed:
					var preferences = PlatinumDeviceLedPreferences.RestoreFromBytes(value);
					DataHelper.SetHardwareLedEffect(getLedSettingsFactory(), preferences);
					break;
				case PlatinumDeviceCommandType.StoreInEEPROM:
					StoreInEEPROM();
					break;

				case PlatinumDeviceCommandType.FanDefault:
					break;
				case PlatinumDeviceCommandType.LedApply:
					break;
				case PlatinumDeviceCommandType.FanMax:
					//This method does not save them on EEPROM, it just changes in RAM and once device boots it loads EEPROM data.
					DataHelper.SetFanMode((PlatinumDeviceFanIndexType)value[0], FanMode.FixedPWM, 100, 0);
					break;
				default:
					break;
			}
		}

		//to be overriden
		public override ILedSettingsFactory getLedSettingsFactory() {
			return new HardwareLedSettingsFactory();
		}

		internal virtual void StoreInEEPROM()
		{		
			DataHelper.StoreInEEPROM();
		}

		internal virtual void SetPumpMode(PlatinumDevicePumpMode value)
		{
			// Only the three fixed pump modes are applied; any other value is ignored.
			if (value == PlatinumDevicePumpMode.Quiet ||
				value == PlatinumDevicePumpMode.Balanced ||
				value == PlatinumDevicePumpMode.Performance)
			{
				DataHelper.SetPumpMode(value);
			}
		}

		public override void PostUpdate(int atomicId)
		{

			// Release HIDReports to avoid aborting slides	
			try
			{
				// Errors are swallowed so that a failed flush does not stop the restore steps that
				// follow.
				Processor.FlushAndReadBuffers();
			}
			catch { }

			// Default curve points interpolated by current Temperature:
			DataHelper.ResetPumpFanCache();

			// Fan & pump: New protocol may be required after update (if FW version is new)
			Processor.SetProtocolVersion(atomicId);
			Processor.ReportFWVersionAfterUpdate(atomicId);

			// Fan & pump: Save the state returned from the device
			DataHelper.StoreActualSettings(atomicId);
		}
		#endregion
	}
}
