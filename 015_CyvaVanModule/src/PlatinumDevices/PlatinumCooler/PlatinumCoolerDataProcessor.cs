/*
 * Drives a Platinum cooler over HID. Status reads send a sync frame and parse the reply, while
 * cooling reads and writes go through packet factories chosen by the protocol version. That
 * version is derived from the firmware version in a status reply, resolved lazily when Protocol or
 * ReadCoolingSettings is first used; if that status read fails it stays Unknown and the next use
 * tries again. Both reads track failures in the EFM8 reboot handler's counter: a success resets it
 * to zero, while a PlatinumDeviceException increments it, triggers a reboot attempt and makes the
 * method return null.
 */
using System;
using System.Linq;
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.PlatinumDevices.Common.Classes;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Exceptions;
using CyvaVan.Module.PlatinumDevices.Common.Packets;
using CyvaVan.Module.PlatinumDevices.Common.Utils;
using static CyvaVan.Common.DevicesDefinitions.AsetekCooler.CoolerFanProfile;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves;


namespace CyvaVan.Module.PlatinumDevices.PlatinumCooler
{
	internal class PlatinumCoolerDataProcessor : PlatinumDeviceDataProcessor
	{
		/// <summary>
		/// Per-model default curve, passed to the fan packet factory on every write.
		/// </summary>
		protected SetPoints fillingCurve;
		/// <summary>
		/// Last failsafe state seen, so a change is logged only once.
		/// </summary>
		protected PlatinumDeviceFailSafeState legacyFailSafeMode;
		private ProtocolVersion protocol;
		internal ProtocolVersion Protocol { get { 
			// Resolving here uses atomicId 0; if that status read fails, the getter returns
			// Unknown.
			if (protocol == ProtocolVersion.Unknown)
				SetProtocolVersion(0);
			return protocol; 
		}
		private set { protocol = value; } }
		/// <summary>
		/// Cleared after the first successful status read; until then the firmware version and
		/// failsafe state are logged.
		/// </summary>
		protected bool firstDetection = true;
		#region Constructors
		public PlatinumCoolerDataProcessor(DeviceInstance deviceInstance, HidSharp.HidDevice hidDevice) : 	 
			base(deviceInstance, hidDevice)
		{
			// The curve is looked up by product ID written as four lowercase hex digits, so 0x0ABC
			// becomes "0abc".
			this.fillingCurve = PlatinumCoolerPoints.Default[hidDevice.ProductID.ToString("X4").ToLowerInvariant()];
		}
		#endregion

		#region Public
		public override IncomingStateSettings ReadStatus()
		{
			return ReadStatus(0);
		}

		public override IncomingStateSettings ReadStatus(int atomicId)
		{
			NotifyMessageSended(MessageLevel.Mid, "ReadStatus");
			
			byte[] outBuffer;
			IncomingStateSettings status;

			try
			{
				outBuffer = WriteAndReadStatus(new OutgoingSyncPacket(sequenceCounter), atomicId, true);
				status = ParseIncomingStatePacket(outBuffer);

				if (firstDetection)
					logger.Info("Device (FW ver: {0}, protocol ver: {1}) was connected", FormatHelper.FormatFirmwareVersion(status.FirmwareVersion, status.FirmwareRevision), ProtocolVersionHelper.GetProtocolVersion(status.FirmwareVersion).ToString());

				if (status.FailSafeState != legacyFailSafeMode || firstDetection)
				{
					logger.Info("Failsafe: {0}", status.FailSafeState == PlatinumDeviceFailSafeState.On ? "ON" : "OFF");
					legacyFailSafeMode = status.FailSafeState;
				}

				firstDetection = false;

				// No exception => Device is working fine: reset counter:
				hidCommunicationHandler.EFM8Reboot.StatusExceptionCounter = 0;

				return status;
			}
			catch(PlatinumDeviceException ex)
			{
				string warningText = string.Format("Warning: {0}", ex.Message);
				NotifyMessageSended(MessageLevel.Mid, warningText);

				hidCommunicationHandler.EFM8Reboot.StatusExceptionCounter++;
				TryRebootEFM8();
			}

			// Reached only after a PlatinumDeviceException; any other exception propagates to the
			// caller.
			return null;
		}

		protected virtual IncomingStateSettings ParseIncomingStatePacket(byte[] data)
		{
			var packet = new IncomingStatePacket(CommandCode.GetStatus, data);
			var settings = packet.ToSettings();
			return settings;
		}

		public override OutgoingPumpFanSettings ReadCoolingSettings(int atomicId)
		{
			NotifyMessageSended(MessageLevel.Mid, "Read Cooling Settings");

			byte[] outBuffer;
			IncomingFanPacketBase packet;
			OutgoingPumpFanSettings result;

			try
			{
				// Checks the field rather than the property, so the lookup uses this call's
				// atomicId instead of 0.
				if (protocol == ProtocolVersion.Unknown)
					SetProtocolVersion(atomicId);

				outBuffer = WriteAndRead(new OutgoingReadPacket(CommandCode.GetPumpFan, sequenceCounter),atomicId);
				// The reply is parsed by a packet type picked for the protocol version; reading
				// Protocol here retries the lookup with atomicId 0 if it is still Unknown.
				packet = IncomingFanPacketFactory.GetPacket(CommandCode.GetPumpFan, outBuffer, Protocol);
				result = packet.ToFanSettings(logger);

				DefaultCurveLogger.DebugPlatinumSettings(logger, "Read performance settings", result);

				hidCommunicationHandler.EFM8Reboot.StatusExceptionCounter = 0;

				return result;
			}
			catch (PlatinumDeviceException ex)
			{
				string warningText = string.Format("Warning: {0}", ex.Message);
				NotifyMessageSended(MessageLevel.Mid, warningText);

				hidCommunicationHandler.EFM8Reboot.StatusExceptionCounter++;
				TryRebootEFM8();
			}

			return null;
		}

		public override void SetFanAndPumpSettings(OutgoingPumpFanSettings settings, int atomicId)
		{
			NotifyMessageSended(MessageLevel.Mid, "Write Fan and Pump Settings");
			// No try/catch here, so exceptions from building or writing the packet reach the
			// caller and leave the reboot counter unchanged.
			Write(OutgoingFanPacketFactory.GetPacket(logger, sequenceCounter, settings, fillingCurve, Protocol), atomicId, true);
		}
		#endregion

		#region protocol
		/// <summary>
		/// Reads the firmware version from the device, and starts the protocol version by 
		/// using @see ProtocolVersionHelper.GetProtocolVersion.
		/// </summary>
		internal void SetProtocolVersion(int atomicId) {
			// A failed read leaves the protocol unchanged.
			IncomingStateSettings status = ReadStatus(atomicId);
			if (status != null)
				Protocol = ProtocolVersionHelper.GetProtocolVersion(status.FirmwareVersion);
		}

		/// <summary>
		/// Reports detected FW version after an update (opportunity to detect change in the protocol in OTA)
		/// </summary>
		internal void ReportFWVersionAfterUpdate(int atomicId) {
			// Only logs; the version mapped here is not stored in Protocol.
			IncomingStateSettings status = ReadStatus(atomicId);
			if (status != null)
			{
				logger.Info("Device was updated to FW ver: {0} (protocol ver: {1})", FormatHelper.FormatFirmwareVersion(status.FirmwareVersion, status.FirmwareRevision), ProtocolVersionHelper.GetProtocolVersion(status.FirmwareVersion).ToString());
			}
		}
		#endregion
	}
}
