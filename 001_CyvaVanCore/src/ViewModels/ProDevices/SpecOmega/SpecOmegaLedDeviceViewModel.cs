/*
 * View model for a SpecOmega LED controller with two strips. It subscribes to the data service,
 * keeps only this device's messages, and routes each by the sensor type in its path token. Version
 * strings are stored, the protocol is latched once, and LED colors go to temperature-mode groups.
 * Outgoing LED data and the firmware update command are wrapped in controller-typed tokens under
 * this device's instance key.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Windows.Resources;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.LedEffects;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Extensions;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Core.Services;
using CyvaVan.Core.Services.Interfaces;
using CyvaVan.Core.ViewModels.BarbudaAntigua;
using CyvaVan.Core.ViewModels.ProDevices.Surtur;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.ProDevices.SpecOmega
{
	public sealed class SpecOmegaLedDeviceViewModel : BarbudaAntiguaLedDeviceViewModelBase, IFirmwareUpdateable, IContainsFirmwareVersion, IContainsBootloaderVersion, IDeviceFirmwareStart
	{
		private readonly IDisposable subscription;
		private string firmwareVersion = string.Empty;
		private string firmwareVersionAvailable = string.Empty;
		private string bootloaderVersion = string.Empty;
		/// <summary>
		/// Emits an empty string each time FirmwareVersion is set; subscribers read the property
		/// for the value.
		/// </summary>
		private Subject<string> onSetVersion = new Subject<string>();

		public SpecOmegaLedDeviceViewModel(DeviceInstance instance, IAppCommonServices appCommonServices, SensorViewModelFactory factory) : base(instance, appCommonServices, factory)
		{
			Title = "SpecOmega.Title";
			DeviceNameForSensorPrefix = "SPEC-OMEGA RGB";

			// Only messages passing IsThisDeviceData reach ProcessData.
			subscription = Services.DataService.Data.Where(IsThisDeviceData).Subscribe(ProcessData);

			// One ID object serves both strips; only LedIndex changes between the two factory
			// calls.
			ProDeviceSensorID sensorId = new ProDeviceSensorID(ProDeviceSensorType.LedStrip,
			                                                   ProDeviceFanIndexType.Index0,
			                                                   ProDeviceTempIndexType.Index0,
			                                                   ProDeviceVoltageIndexType.Voltage3V) {LedIndex = ProDeviceLedStripIndexType.Index0};
			// The cast requires the factory to return a SpecOmegaLedStripSensorViewModel for this
			// ID.
			Led1 = (SpecOmegaLedStripSensorViewModel)factory.CreateProDeviceSensorViewModel(this, sensorId);
			sensorId.LedIndex = ProDeviceLedStripIndexType.Index1;
			Led2 = (SpecOmegaLedStripSensorViewModel)factory.CreateProDeviceSensorViewModel(this, sensorId);

			// Both strips feed the same dirty handler.
			Led1.IsDirtyChanged += OnIsDirtyChanged;
			Led2.IsDirtyChanged += OnIsDirtyChanged;

			// Led1 is selected first; the false argument is passed through to the base.
			SelectFirstItem(Led1, false);
			// The effect controller gets true only when some playback mode is Hardware.
			StartEffectController(PlaybackModes.Any(m => m == ProDevicePlaybackMode.Hardware));
		}

		public string FirmwareVersion
		{
			get { return firmwareVersion; }
			set
			{
				// The trailing false is passed to Set, as in the other version setters.
				Set(() => FirmwareVersion, ref firmwareVersion, value, false);
				onSetVersion.OnNext(string.Empty);
			}
		}

		public string BootloaderVersion
		{
			get { return bootloaderVersion; }
			set { Set(() => BootloaderVersion, ref bootloaderVersion, value, false); }
		}

		public IObservable<string> OnSetVersion
		{
			get { return onSetVersion; }
		}

		public string FirmwareVersionAvailable
		{
			get { return firmwareVersionAvailable; }
			set
			{
				Set(() => FirmwareVersionAvailable, ref firmwareVersionAvailable, value, false);
				// Also notifies on Self so bindings on the whole object refresh.
				RaisePropertyChanged(() => Self);
			}
		}

		public override void ProcessData(DeviceCommunicationData data)
		{
			// The path token decides how the payload is read; any sensor type not listed below
			// is ignored.
			ProDeviceSensorType sensorType = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceSensorType>(data.DevicePathToken);

			switch(sensorType)
			{
				case ProDeviceSensorType.FirmwareVersion:
				{
					FirmwareVersion = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
					break;
				}
				case ProDeviceSensorType.BootloaderVersion:
				{
					BootloaderVersion = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
					break;
				}
				case ProDeviceSensorType.Protocol:
				{
					if(Protocol == ProDeviceProtocol.Unknown)
					{
						// Only the first report is kept, and its first byte is cast to the
						// protocol enum. Later reports are ignored until Protocol is Unknown
						// again.
						Protocol = (ProDeviceProtocol)data.Data[0];
					}
					break;
				}
				case ProDeviceSensorType.LedColor:
				{
					UpdateLedColor(data);
					break;
				}
				case ProDeviceSensorType.LedStrip:
				{
					// Strip reports are accepted and ignored.
					break;
				}
				default:
				{
					break;
				}
			}
		}

		public void StartFirmwareUpdate(string path = null)
		{
			// The command token has an empty payload; the path argument is not used.
			Services.DataService.SendControlData(new DeviceCommunicationData(InstanceKey, ProDevicePathTokenParser.Instance.CreateToken(ProDeviceControllerType.StartFirmwareUpdate), new byte[0]));
		}

		protected override DeviceCommunicationData PrepareCommunicationData(byte[] data)
		{
			// Every outgoing LED payload is wrapped with the Led controller token.
			return new DeviceCommunicationData(InstanceKey, ProDevicePathTokenParser.Instance.CreateToken(ProDeviceControllerType.Led), data);
		}

		private void UpdateLedColor(DeviceCommunicationData data)
		{
			ProDeviceLedStripIndexType ledStripIndex = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceLedStripIndexType>(data.DevicePathToken);
			int ledGroupIndex = (int)ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceLedGroupIndexType>(data.DevicePathToken);

			// Any index other than Index0 selects Led2.
			LedStripSensorViewModelBase ledStripSensorViewModel = ledStripIndex == ProDeviceLedStripIndexType.Index0 ? Led1 : Led2;

			// Group indexes past the end are dropped; with 3 groups, index 3 is ignored.
			if(ledStripSensorViewModel != null && ledStripSensorViewModel.LedStripGroups.Count > ledGroupIndex)
			{
				LedStripGroupViewModel targetLedStripGroup = ledStripSensorViewModel.LedStripGroups[ledGroupIndex];

				// Only groups in Temperature mode take the reported color; other modes keep their
				// own.
				if(targetLedStripGroup.LedStripGroupMode == LedStripGroupMode.Temperature)
				{
					targetLedStripGroup.TempControllableColor = new RgbColor(data.Data);
				}
			}
		}

		protected override void ShowProtocolCompatibilityWarning()
		{
			// Shows the Antigua compatibility message with the CopyTo string as the second
			// argument.
			ShowDialog(Services.StringProvider.GetString("Antigua.ProtocolCompatibilityWarning"), Services.StringProvider.GetString("CopyTo"));
		}
	}
}
