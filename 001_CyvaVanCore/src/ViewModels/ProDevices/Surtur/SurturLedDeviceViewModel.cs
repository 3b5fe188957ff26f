/*
 * Wires a Surtur LED controller with two strips. It subscribes to the data service and keeps only
 * this device's messages, then routes each by the sensor type in its path token. Colors go to
 * temperature-mode groups, the protocol is latched once, and strip and other reports are dropped.
 * Outgoing LED data is wrapped with the Led controller token under this device's instance key.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.LedEffects;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.BarbudaAntigua;
using CyvaVan.Core.ViewModels.Interfaces;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.ProDevices.Surtur
{
	/// <summary>
	/// LED view model for a Surtur controller with two channels. It handles LED, protocol and stall
	/// data and ignores any other sensor type.
	/// </summary>
	public sealed class SurturLedDeviceViewModel : BarbudaAntiguaLedDeviceViewModelBase
	{
		private readonly IDisposable subscription;

		public SurturLedDeviceViewModel(DeviceInstance instance, IAppCommonServices appCommonServices, SensorViewModelFactory factory) : base(instance, appCommonServices, factory)
		{
			Title = "Surtur.Title";
			DeviceNameForSensorPrefix = "680X LED";

			// The filter keeps other devices' messages out of ProcessData.
			subscription = appCommonServices.DataService.Data.Where(IsThisDeviceData).Subscribe(ProcessData);

			// The cast requires the factory to return a SurturLedStripSensorViewModel for a
			// LedStrip ID.
			Led1 = (SurturLedStripSensorViewModel)factory.CreateProDeviceSensorViewModel(this, new ProDeviceSensorID(ProDeviceSensorType.LedStrip,
			                                                                                                          ProDeviceFanIndexType.Index0,
			                                                                                                          ProDeviceTempIndexType.Index0,
			                                                                                                          ProDeviceVoltageIndexType.Voltage3V) {LedIndex = ProDeviceLedStripIndexType.Index0});
			// A fresh ID differing only in LedIndex selects the second strip.
			Led2 = (SurturLedStripSensorViewModel)factory.CreateProDeviceSensorViewModel(this, new ProDeviceSensorID(ProDeviceSensorType.LedStrip,
			                                                                                                          ProDeviceFanIndexType.Index0,
			                                                                                                          ProDeviceTempIndexType.Index0,
			                                                                                                          ProDeviceVoltageIndexType.Voltage3V) {LedIndex = ProDeviceLedStripIndexType.Index1});

			// Changes on either strip reach the same dirty handler.
			Led1.IsDirtyChanged += OnIsDirtyChanged;
			Led2.IsDirtyChanged += OnIsDirtyChanged;

			// The first strip starts selected.
			SelectFirstItem(Led1, false);
			// The flag is true only when some playback mode is Hardware.
			StartEffectController(PlaybackModes.Any(m => m == ProDevicePlaybackMode.Hardware));
		}

		public override void ProcessData(DeviceCommunicationData data)
		{
			// The sensor type in the token alone decides how the payload is handled.
			ProDeviceSensorType sensorType = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceSensorType>(data.DevicePathToken);
			switch(sensorType)
			{
				case ProDeviceSensorType.LedColor:
				{
					UpdateLedColor(data);
					break;
				}
				case ProDeviceSensorType.Protocol:
				{
					if(Protocol == ProDeviceProtocol.Unknown)
					{
						// Only the first report sets Protocol, from the first payload byte. Later
						// ones are ignored while a value is known.
						Protocol = (ProDeviceProtocol)data.Data[0];
					}
					break;
				}
				case ProDeviceSensorType.LedStrip:
				{
					// Strip reports are ignored.
					break;
				}
				default:
				{
					break;
				}
			}
		}

		protected override DeviceCommunicationData PrepareCommunicationData(byte[] data)
		{
			// Every outgoing LED payload uses the Led controller token and this device's key.
			return new DeviceCommunicationData(InstanceKey, ProDevicePathTokenParser.Instance.CreateToken(ProDeviceControllerType.Led), data);
		}

		private void UpdateLedColor(DeviceCommunicationData data)
		{
			ProDeviceLedStripIndexType ledStripIndex = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceLedStripIndexType>(data.DevicePathToken);
			int ledGroupIndex = (int)ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceLedGroupIndexType>(data.DevicePathToken);

			// Any strip index other than Index0 maps to Led2.
			LedStripSensorViewModelBase ledStripSensorViewModel = ledStripIndex == ProDeviceLedStripIndexType.Index0 ? Led1 : Led2;

			// Out-of-range groups are dropped; with 2 groups, index 2 is ignored.
			if(ledStripSensorViewModel != null && ledStripSensorViewModel.LedStripGroups.Count > ledGroupIndex)
			{
				LedStripGroupViewModel targetLedStripGroup = ledStripSensorViewModel.LedStripGroups[ledGroupIndex];

				// Only Temperature-mode groups accept the reported color.
				if(targetLedStripGroup.LedStripGroupMode == LedStripGroupMode.Temperature)
				{
					targetLedStripGroup.TempControllableColor = new RgbColor(data.Data);
				}
			}
		}

		protected override void ShowProtocolCompatibilityWarning()
		{
			// Uses the Barbuda warning text with the CopyTo string as the second argument.
			ShowDialog(Services.StringProvider.GetString("Barbuda.ProtocolCompatibilityWarning"), Services.StringProvider.GetString("CopyTo"));
		}
	}
}
