/*
 * Cooler-specific processor that reads status and pump/fan settings over HID and writes fan and
 * pump settings. Each read turns the reply into a settings object. A PlatinumDeviceException is
 * reported, counted in the EFM8 reboot counter and followed by TryRebootEFM8, and the read then
 * returns null. A successful read resets that counter to 0.
 */
using System;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves;
using CyvaVan.Module.PlatinumDevices.CujoCooler.Packets;
using HidSharp;
using CyvaVan.Module.PlatinumDevices.Common.Classes;
using CyvaVan.Module.PlatinumDevices.Common.Exceptions;
using CyvaVan.Module.PlatinumDevices.Common.Packets;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using Enums = CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Enums;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler
{
    internal class CujoCoolerDataProcessor : PlatinumDeviceDataProcessor
    {
        /// <summary>
        /// Lets the firmware version be logged only on this instance's first successful status
        /// read; a failed read leaves it true.
        /// </summary>
        private bool firstDetection = true;

        public CujoCoolerDataProcessor(DeviceInstance deviceInstance, HidDevice hidDevice)
            : base(deviceInstance, hidDevice)
        { }

        public override IncomingStateSettings ReadStatus()
        {
            // Uses atomic id 0 for reads made outside a caller's sequence.
            return ReadStatus(0);
        }

        public override IncomingStateSettings ReadStatus(int atomicId)
        {
            this.NotifyMessageSended(MessageLevel.Mid, "Read Status");
            try
            {
                // Sends a sync packet with the current sequence counter and parses the reply as a
                // status packet. Exceptions other than PlatinumDeviceException reach the caller.
                byte[] statusData = base.WriteAndReadStatus(new OutgoingSyncPacket(sequenceCounter), atomicId, true);
                CujoIncomingStatePacket packet = new CujoIncomingStatePacket(CommandCode.GetStatus, statusData);
                IncomingStateSettings settings = packet.ToSettings();
                if (firstDetection)
                {
                    logger.Info("Device (FW ver: {0}) was connected", FormatHelper.FormatFirmwareVersion(settings.FirmwareVersion, settings.FirmwareRevision));
                    firstDetection = false;
                }
                // Failures add up in the counter: two failed reads give 2, and the next successful
                // read sets it back to 0.
                hidCommunicationHandler.EFM8Reboot.StatusExceptionCounter = 0;
                return settings;
            }
            catch (PlatinumDeviceException ex)
            {
                string logString = String.Format("Warning: {0}", ex.Message);
                this.NotifyMessageSended(MessageLevel.Mid, logString);
                hidCommunicationHandler.EFM8Reboot.StatusExceptionCounter++;
                TryRebootEFM8();
            }
            // Reached only after a handled failure, so callers must check for null.
            return null;
        }

        public override Common.Settings.OutgoingPumpFanSettings ReadCoolingSettings(int atomicId)
        {
            this.NotifyMessageSended(MessageLevel.Mid, "Read Cooling Settings");
            try
            {
                // Requests the pump and fan settings, parses them and logs them at debug level
                // before returning.
                byte[] array2 = WriteAndRead(new OutgoingReadPacket(CommandCode.GetPumpFan, sequenceCounter), atomicId);
                CujoIncomingFanPacket cujoIncomingFanPacket = new CujoIncomingFanPacket(CommandCode.GetPumpFan, array2);
                var settings = cujoIncomingFanPacket.ToSettings(this.logger);
                DefaultCurveLogger.DebugCujoSettings(this.logger, "Read performance settings", settings);
                hidCommunicationHandler.EFM8Reboot.StatusExceptionCounter = 0;
                return settings;
            }
            catch (PlatinumDeviceException ex)
            {
                string logString = String.Format("Warning: {0}", ex.Message);
                this.NotifyMessageSended(MessageLevel.Mid, logString);
                hidCommunicationHandler.EFM8Reboot.StatusExceptionCounter++;
                TryRebootEFM8();
            }
            return null;
        }

        public override void SetFanAndPumpSettings(Common.Settings.OutgoingPumpFanSettings settings, int atomicId)
        {
            this.NotifyMessageSended(MessageLevel.Mid, "Write Fan and Pump Settings");
            // Nothing is caught here, so a write failure reaches the caller and leaves the reboot
            // counter unchanged.
            this.Write(new CujoOutgoingFanPacket(this.logger, this.sequenceCounter, settings, true), atomicId, true);
        }

        internal void ReportFWVersionAfterUpdate(int atomicId)
        {
            // If the read fails it returns null and no version is logged, but the failure still
            // counts toward the reboot counter.
            IncomingStateSettings settings = ReadStatus(atomicId);
            if (settings != null)
            {
                this.logger.Info("Device was updated to FW ver: {0}", FormatHelper.FormatFirmwareVersion(settings.FirmwareVersion, settings.FirmwareRevision));
            }
        }     
    }
}
