/*
 * Reads power-supply telemetry and settings over one communication handle. Each public method
 * sends one read command through ZalvivoCommandHandler and returns the decoded value. Readings
 * tied to an output page or a 12V output index first await a selection step on the ZalvivoCommon
 * helper, which is built on the same handle, and only then send the read. Results come back as
 * doubles, strings, bytes, an enum or a bool, depending on the decoder used. The revision check is
 * the only method that turns read failures into a result instead of letting the exception
 * propagate.
 */
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Zalvivo;
using CyvaVan.Devices.Zalvivo.Core;
using CyvaVan.Devices.Zalvivo.Interface;
using System;

namespace CyvaVan.Devices.Zalvivo.Zalvivo
{
	/// <summary>
	/// Nothing is cached, so every getter goes back to the device for a fresh value.
	/// </summary>
	public class ZalvivoSensorsReader: ISensorReader
	{
		private ICommunicationHandle handle;
		/// <summary>
		/// Sends the page and 12V-index selections, so a selection and the read that follows it
		/// travel over the same handle.
		/// </summary>
		private ZalvivoCommon helper;

		public ZalvivoSensorsReader(ICommunicationHandle handle)
		{
			this.handle = handle;
			helper = new ZalvivoCommon(handle);
		}

		public async Task<double> GetVoltageIn()
		{
			return await ZalvivoCommandHandler.ReadFloatValue(handle, ZalvivoCommandCode.READ_VIN);
		}

		public async Task<double> GetCurrentIn()
		{
			return await ZalvivoCommandHandler.ReadFloatValue(handle, ZalvivoCommandCode.READ_IIN);
		}

		public async Task<double> GetPowerIn()
		{
			return await ZalvivoCommandHandler.ReadFloatValue(handle, ZalvivoCommandCode.READ_PIN);
		}

		public async Task<double> GetVoltageOut()
		{
			return await ZalvivoCommandHandler.ReadFloatValue(handle, ZalvivoCommandCode.READ_VOUT);
		}

		public async Task<double> GetCurrentOut()
		{
			return await ZalvivoCommandHandler.ReadFloatValue(handle, ZalvivoCommandCode.READ_IOUT);
		}

		public async Task<double> GetPowerOut()
		{
			return await ZalvivoCommandHandler.ReadFloatValue(handle, ZalvivoCommandCode.READ_POUT);
		}

		/// <summary>
		/// Selects the page first and then reuses the page-less GetVoltageOut, so the read is sent
		/// only after the selection has completed. The current and power overloads below follow the
		/// same two-step order.
		/// </summary>
		public async Task<double> GetVoltageOut(FlextronicsPageType page)
		{
			await helper.DoSetPage(page);
			return await GetVoltageOut();
		}

		public async Task<double> GetCurrentOut(FlextronicsPageType page)
		{
			await helper.DoSetPage(page);
			return await GetCurrentOut();
		}

		public async Task<double> GetPowerOut(FlextronicsPageType page)
		{
			await helper.DoSetPage(page);
			return await GetPowerOut();
		}

		public async Task<double> GetTemperature(FlextronicsTemperatureType temperature)
		{
			return await ZalvivoCommandHandler.ReadFloatValue(handle, GetTemperatureCommandCode(temperature));
		}

		public async Task<string> GetDeviceModel()
		{
			return await ZalvivoCommandHandler.ReadStringValue(handle, ZalvivoCommandCode.READ_MFR_MODEL);
		}

		public async Task<string> GetFirmwareVersion()
		{
			return await ZalvivoCommandHandler.ReadVersion(handle);
		}

		public async Task<byte> GetFanPower()
		{
			return await ZalvivoCommandHandler.ReadByteValue(handle, ZalvivoCommandCode.FAN_COMMAND_1);
		}

		public async Task<FlextronicsNativeFanModeType> GetFanMode()
		{
			byte fanModeRaw = await ZalvivoCommandHandler.ReadByteValue(handle, ZalvivoCommandCode.FAN_INDEX);
			// The raw byte is cast without a range check. A value outside the enum comes back as
			// an unnamed FlextronicsNativeFanModeType.
			FlextronicsNativeFanModeType fanMode = (FlextronicsNativeFanModeType)fanModeRaw;

			return fanMode;
		}

		public async Task<double> GetFanSpeed()
		{
			return await ZalvivoCommandHandler.ReadFloatValue(handle, ZalvivoCommandCode.READ_FAN_SPEED_1);
		}

		public async Task<double> GetVoltageVbus()
		{
			return await ZalvivoCommandHandler.ReadFloatValue(handle, ZalvivoCommandCode.READ_VCAP);
		}

		/// <summary>
		/// Each fault-limit getter selects the page and then issues its limit command directly,
		/// rather than going through another getter.
		/// </summary>
		public async Task<double> GetOverVoltageFaultLimitOut(FlextronicsPageType page)
		{
			await helper.DoSetPage(page);
			return await ZalvivoCommandHandler.ReadFloatValue(handle, ZalvivoCommandCode.VOUT_OV_FAULT_LIMIT);
		}

		public async Task<double> GetUnderVoltageFaultLimitOut(FlextronicsPageType page)
		{
			await helper.DoSetPage(page);
			return await ZalvivoCommandHandler.ReadFloatValue(handle, ZalvivoCommandCode.VOUT_UV_FAULT_LIMIT);
		}

		public async Task<double> GetOverCurrentFaultLimitOut(FlextronicsPageType page)
		{
			await helper.DoSetPage(page);
			return await ZalvivoCommandHandler.ReadFloatValue(handle, ZalvivoCommandCode.IOUT_OC_FAULT_LIMIT);
		}

		public async Task<double> GetOverPowerFaultLimitOut(FlextronicsPageType page)
		{
			await helper.DoSetPage(page);
			return await ZalvivoCommandHandler.ReadFloatValue(handle, ZalvivoCommandCode.POUT_OP_FAULT_LIMIT);
		}

		public async Task<double> GetPMBusTotalPower()
		{
			return await ZalvivoCommandHandler.ReadFloatValue(handle, ZalvivoCommandCode.MFR_READ_TOTAL_POUT);
		}

		/// <summary>
		/// The index is passed through unchecked here, so its valid range is whatever
		/// DoSetOutput12VIndex and the device accept.
		/// </summary>
		public async Task<double> Get12VOutputCurrent(byte index)
		{
			await helper.DoSetOutput12VIndex(index);
			return await ZalvivoCommandHandler.ReadFloatValue(handle, ZalvivoCommandCode.MFR_READ_12V_IOUT);
		}

		public async Task<double> Get12VOutputPower(byte index)
		{
			await helper.DoSetOutput12VIndex(index);
			return await ZalvivoCommandHandler.ReadFloatValue(handle, ZalvivoCommandCode.MFR_READ_12V_POUT);
		}

		public async Task<double> Get12VOutputOverCurrentLimit(byte index)
		{
			await helper.DoSetOutput12VIndex(index);
			// This limit is read with its own decoder instead of ReadFloatValue.
			return await ZalvivoCommandHandler.ReadOutput12VOverCurrentFaultValue(handle, ZalvivoCommandCode.MFR_12V_IOUT_OC_FAULT_LIMIT);
		}

		public async Task<bool> Get12VOutputOverCurrentPotectionEnabled(byte index)
		{
			await helper.DoSetOutput12VIndex(index);
			byte isEnabled = await ZalvivoCommandHandler.ReadByteValue(handle, ZalvivoCommandCode.MFR_12V_IOUT_OC_FAULT_ENABLED);

			// Only a raw value of exactly 1 counts as enabled, so 0, 2 or 0xFF all give false.
			return isEnabled == 1;
		}

		public async Task<bool> IsSingleRailCompatible()
		{
			try
			{
				// Requests three bytes of the revision, but only the first byte is inspected.
				byte[] revision = await ZalvivoCommandHandler.ReadBytes(handle, ZalvivoCommandCode.READ_MFR_REVISION, 3, true);
				// A first byte of 0xFF gives false, and any other value, such as 0x41, gives true.
				return revision[0] != 0xFF;
			}
			catch (ZalvivoACKException)
			{
				// A missing acknowledgement or a failed data read is reported as false instead of
				// being thrown. Callers therefore see the same result as for a 0xFF revision byte.
				return false;
			}
			catch (ZalvivoDataReadException)
			{
				return false;
			}
		}

		/// <summary>
		/// Maps each temperature kind to its read command. SecondarySideAmbient and any value
		/// outside the named cases both map to READ_TEMPERATURE_3.
		/// </summary>
		private static ZalvivoCommandCode GetTemperatureCommandCode(FlextronicsTemperatureType tempType)
		{
			switch (tempType)
			{
				case FlextronicsTemperatureType.PrimarySideThermal:
					return ZalvivoCommandCode.READ_TEMPERATURE_1;

				case FlextronicsTemperatureType.SecondaySideThermal:
					return ZalvivoCommandCode.READ_TEMPERATURE_2;

				case FlextronicsTemperatureType.SecondarySideAmbient:
					return ZalvivoCommandCode.READ_TEMPERATURE_3;

				default:
					return ZalvivoCommandCode.READ_TEMPERATURE_3;
			}
		}
	}
}
