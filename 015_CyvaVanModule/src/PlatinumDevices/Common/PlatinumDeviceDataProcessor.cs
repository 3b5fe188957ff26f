namespace CyvaVan.Module.PlatinumDevices.Common
{
    using System;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.Shared.Settings;
    using Log;
    using Settings;
    using HidSharp;
    using EMF8Reboot;

    /// <seealso cref="CyvaVan.Module.PlatinumDevices.Common.IDataReader" />
    /// <seealso cref="CyvaVan.Module.PlatinumDevices.Common.IDataWriter" />
    /// <seealso cref="System.IDisposable" />
    internal abstract class PlatinumDeviceDataProcessor : IDataReader, IDataWriter, IDisposable
    {
        /// <summary>
        /// The default atomic identifier.
        /// </summary>
        public const int DefaultAtomicId = 0;

        /// <summary>
        /// The maximum LED count.
        /// </summary>
        protected static byte MaxLedCount = 80;

        /// <summary>
        /// The HID communication handler.
        /// </summary>
        protected readonly PlatinumDeviceHidCommunicationHandler hidCommunicationHandler;

        /// <summary>
        /// The readwise commands cache.
        /// </summary>
        protected readonly PlatinumDeviceCommandsCache commandsCache = new PlatinumDeviceCommandsCache();

        /// <summary>
        /// The synchronize sequence counter.
        /// </summary>
        protected readonly PlatinumDeviceSequenceCounter sequenceCounter = new PlatinumDeviceSequenceCounter();

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatinumDeviceDataProcessor"/> class.
        /// </summary>
        /// <param name="deviceInstance">The device instance.</param>
        /// <param name="hidDevice">The hid device.</param>
        public PlatinumDeviceDataProcessor(DeviceInstance deviceInstance, HidDevice hidDevice)
        {
            // The reboot handler is subscribed here and removed in Dispose, so a disposed
            // processor no longer raises EFM8RebootPerformed.
            this.hidCommunicationHandler = new PlatinumDeviceHidCommunicationHandler(deviceInstance, hidDevice);
            this.hidCommunicationHandler.EFM8RebootPerformed += this.HandlerEFM8RebootPerformed;

            this.logger = new CoolingLogger(deviceInstance);

            // Stale input from an earlier session is flushed. Failures are ignored so that
            // construction still succeeds when the device doesn't respond.
            try
            {
                this.FlushAndReadBuffers();
            }
            catch
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Gets the cooling logger for current device instance.
        /// </summary>
        protected CoolingLogger logger;

        /// <summary>
        /// An event occurs when message emits.
        /// </summary>
        public event EventHandler<Classes.MessageEventArgs> MessageSended;

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.hidCommunicationHandler.EFM8RebootPerformed -= this.HandlerEFM8RebootPerformed;
            this.hidCommunicationHandler.Dispose();
        }

        /// <summary>
        /// Starts the sequence.
        /// </summary>
        public int StartSequence()
        {
            return this.hidCommunicationHandler.StartSequence();
        }

        /// <summary>
        /// Ends the sequence.
        /// </summary>
        public void EndSequence(int sequence)
        {
            this.hidCommunicationHandler.EndSequence(sequence);
        }

        /// <summary>
        /// Reads the LED mode settings.
        /// </summary>
        /// <param name="atomicId">The atomic identifier.</param>
        /// <returns></returns>
        public OutgoingLedModeSettings ReadLedModeSettings(int atomicId)
        {
            this.NotifyMessageSended(Enums.MessageLevel.Mid, "ReadLedModeSettings");

            try
            {
                byte[] data = this.WriteAndRead(
                    new Packets.OutgoingReadPacket(Enums.CommandCode.GetLedMode, this.sequenceCounter),
                    atomicId);

                var received = new Packets.IncomingLedModePacket(Enums.CommandCode.GetLedMode, data);
                var settings = received.ToSettings();

                // A successful read resets the error counter that the reboot logic uses.
                this.hidCommunicationHandler.EFM8Reboot.StatusExceptionCounter = 0;

                return settings;
            }
            catch (Exceptions.PlatinumDeviceException e)
            {
                var message = string.Format("Warning: {0}", e.Message);
                this.NotifyMessageSended(Enums.MessageLevel.Mid, message);

                // Each protocol failure raises the counter, and TryReboot decides from it whether
                // to reboot. The caller gets null instead of an exception.
                this.hidCommunicationHandler.EFM8Reboot.StatusExceptionCounter += 1;
                this.hidCommunicationHandler.EFM8Reboot.TryReboot(false, false, atomicId, this.sequenceCounter);
            }

            return null;
        }

        /// <summary>
        /// Writes the LED mode settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="atomicId">The atomic identifier.</param>
        public void SetLedModeSettings(OutgoingLedModeSettings settings, int atomicId)
        {
            if (settings != null)
            {
                this.NotifyMessageSended(Enums.MessageLevel.Mid, "Write LED Modes");
                this.Write(new Packets.OutgoingLedModePacket(this.sequenceCounter, settings), atomicId);
            }
        }

        /// <summary>
        /// Writes LED palette index settings.
        /// The palette index sends LedCount only, and in case of LedCount=0 we can skip the command.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="atomicId">The atomic identifier.</param>
        public virtual void SetLedPaletteIndexSettings(OutgoingLedPaletteIndexSettings settings, int atomicId)
        {
            // Skips the write when there are no indexes, because the packet sends only a count,
            // and zero has no effect.
            if ((settings != null) && (settings.Indexes != null) && (settings.Indexes.Count > 0))
            {
                this.NotifyMessageSended(Enums.MessageLevel.Mid, "Write LED Palette Indexes");
                this.Write(new Packets.OutgoingLedPaletteIndexPacket(this.sequenceCounter, settings), atomicId);
            }
        }

        /// <summary>
        /// Writes LED palette color settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="atomicId">The atomic identifier.</param>
        public void SetLedPaletteColorSettings(OutgoingLedPaletteColorSettings settings, int atomicId)
        {
            if ((settings != null) && (settings.Colors != null) && (settings.Colors.Count > 0))
            {
                this.NotifyMessageSended(Enums.MessageLevel.Mid, "Write Palette Colors");
                this.Write(new Packets.OutgoingLedPaletteColorPacket(this.sequenceCounter, settings), atomicId);
            }
        }

        /// <summary>
        /// Sets the direct LED mode.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <param name="brightness">The brightness.</param>
        /// <param name="differentCount">if set to <c>true</c> [different count].</param>
        /// <param name="atomicId">The atomic identifier.</param>
        public void SetDirectLedMode(bool enable, byte brightness, bool differentCount, int atomicId)
        {
            this.NotifyMessageSended(Enums.MessageLevel.Mid, "Write LED Modes");
            // The cache suppresses repeats of the same enable and brightness. A changed LED count
            // forces the write anyway.
            if (this.commandsCache.CanSetDirectEnable(enable, brightness) || differentCount)
            {
                if (enable)
                {
                    // Stored hardware effects are cleared before direct mode is enabled, so they
                    // don't mix with direct colors.
                    this.ClearAllHardwareLedSettings(atomicId);
                }

                this.Write(new Packets.OutgoingDirectLedPacket(this.sequenceCounter, enable, brightness), atomicId);
            }
        }

        /// <summary>
        /// Sets the direct LED palette color settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="atomicId">The atomic identifier.</param>
        public void SetDirectLedPaletteColorSettings(OutgoingLedPaletteColorSettings settings, int atomicId)
        {
            if ((settings != null) && (settings.Colors != null) && (settings.Colors.Count > 0))
            {
                this.NotifyMessageSended(Enums.MessageLevel.Mid, "Write Palette Colors");
                // Sent without retry, unlike the other palette writes, so a lost direct frame
                // isn't resent.
                this.Write(new Packets.OutgoingLedPaletteColorPacket(this.sequenceCounter, settings), atomicId, false);
            }
        }

        /// <summary>
        /// Resets the commands cache.
        /// </summary>
        public void ResetCommandsCache()
        {
            this.commandsCache.Reset();
        }

        /// <summary>
        /// Clears all hardware LED settings.
        /// </summary>
        /// <param name="atomicId">The atomic identifier.</param>
        public void ClearAllHardwareLedSettings(int atomicId)
        {
            this.ClearHardwareLedSettings(atomicId);
            // The 50 ms pauses separate the mode clear from the palette and index resets, and end
            // the sequence with a pause.
            Utils.PrecisionDelay.Wait(50);
            this.ResetLedPaletteToDefaults(atomicId);
            this.ResetLedIndexesToDefaults(atomicId);
            Utils.PrecisionDelay.Wait(50);
        }

        /// <summary>
        /// Clears the hardware LED settings.
        /// </summary>
        /// <param name="atomicId">The atomic identifier.</param>
        public void ClearHardwareLedSettings(int atomicId)
        {
            this.SetLedModeSettings(new OutgoingLedModeSettings(0), atomicId);
        }

        /// <summary>
        /// Resets the LED palette to defaults.
        /// </summary>
        /// <param name="atomicId">The atomic identifier.</param>
        public void ResetLedPaletteToDefaults(int atomicId)
        {
            // Sets all MaxLedCount palette entries to default(RgbColor).
            this.SetLedPaletteColorSettings(
                new OutgoingLedPaletteColorSettings(default(RgbColor), MaxLedCount), atomicId);
        }

        /// <summary>
        /// Resets the LED indexes to defaults.
        /// </summary>
        /// <param name="atomicId">The atomic identifier.</param>
        public void ResetLedIndexesToDefaults(int atomicId)
        {
            // Maps LED i to palette entry i for every LED, starting at 0.
            this.SetLedPaletteIndexSettings(
                OutgoingLedPaletteIndexSettings.CreateIncrementalFilling(0, MaxLedCount), atomicId);
        }

        /// <summary>
        /// Writes the specified outgoing packet.
        /// </summary>
        /// <param name="outgoingPacket">The outgoing packet.</param>
        /// <param name="atomicId">The atomic identifier.</param>
        /// <param name="withRetry">If set to <c>true</c> with retry.</param>
        protected void Write(Packets.IOutgoingPacket outgoingPacket, int atomicId, bool withRetry = true)
        {
            this.hidCommunicationHandler.WriteOnly(outgoingPacket, atomicId, withRetry);
        }

        /// <summary>
        /// Writes the data following by receiving response.
        /// </summary>
        /// <param name="outgoingPacket">The outgoing packet.</param>
        /// <param name="atomicId">The atomic identifier.</param>
        protected byte[] WriteAndRead(Packets.IOutgoingPacket outgoingPacket, int atomicId)
        {
            // Responses are always read with no frame flags and with the final flag set to true,
            // unlike Write, where the caller chooses.
            var response = this.hidCommunicationHandler.WriteAndReadFrame(
                outgoingPacket,
                PlatinumDeviceFrameFlags.None,
                atomicId,
                true);

            return response;
        }

        /// <summary>
        /// Writes the data following by receiving status response.
        /// </summary>
        /// <param name="outgoingPacket">The outgoing packet.</param>
        /// <param name="atomicId">The atomic identifier.</param>
        /// <param name="withRetry">If set to <c>true</c> with retry.</param>
        protected byte[] WriteAndReadStatus(Packets.IOutgoingPacket outgoingPacket, int atomicId, bool withRetry = true)
        {
            var status = this.hidCommunicationHandler.WriteAndReadStatus(outgoingPacket, atomicId, withRetry);
            return status;
        }

        /// <summary>
        /// Called when [message sended].
        /// </summary>
        /// <param name="e">The <see cref="Classes.MessageEventArgs"/> instance containing the event data.</param>
        protected virtual void OnMessageSended(Classes.MessageEventArgs e)
        {
            // The delegate is copied first, so a handler removed on another thread between the
            // null check and the call can't cause a NullReferenceException.
            var local = this.MessageSended;

            if (local != null)
            {
                local(this, e);
            }
        }

        /// <summary>
        /// Notifies the message sended.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="message">The message.</param>
        public void NotifyMessageSended(Enums.MessageLevel level, string message)
        {
            this.OnMessageSended(new Classes.MessageEventArgs(level, message));
        }

        /// <summary>
        /// Notifies the message sended.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="prefix">The prefix.</param>
        /// <param name="data">The data.</param>
        public void NotifyMessageSended(Enums.MessageLevel level, string prefix, byte[] data)
        {
            // Formats as prefix[length]: bytes. data must not be null, since its length is read.
            var message = string.Format("{0}[{1}]: {2}", prefix, data.Length, Classes.FormatHelper.BytesToString(data));
            this.OnMessageSended(new Classes.MessageEventArgs(level, message));
        }

        /// <summary>
        /// Notifies the message sended.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="prefix">The prefix.</param>
        /// <param name="code">The code.</param>
        public void NotifyMessageSended(Enums.MessageLevel level, string prefix, Enums.CommandCode code)
        {
            this.NotifyMessageSended(level, prefix, code, string.Empty);
        }

        /// <summary>
        /// Notifies the message sended.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="prefix">The prefix.</param>
        /// <param name="code">The code.</param>
        /// <param name="value">The value.</param>
        public void NotifyMessageSended(Enums.MessageLevel level, string prefix, Enums.CommandCode code, string value)
        {
            // Shows the command both as two-digit hex and by name, for example "prefix: 0x1A
            // (Name) value".
            var message = string.Format("{0}: 0x{1:X2} ({2}) {3}", prefix, (byte)code, code, value);
            this.OnMessageSended(new Classes.MessageEventArgs(level, message));
        }

        /// <summary>
        /// Flushes the and read buffers.
        /// </summary>
        public void FlushAndReadBuffers()
        {
            this.hidCommunicationHandler.FlushAndReadBuffers();
        }

        /// <summary>
        /// Handlers the EFM8 reboot performed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RebootEventArgs"/> instance containing the event data.</param>
        private void HandlerEFM8RebootPerformed(object sender, RebootEventArgs e)
        {
            this.EFM8RebootPerformedEvent(e);
        }

        /// <summary>
        /// Occurs when EFM8 is rebooted.
        /// </summary>
        public event EventHandler<RebootEventArgs> EFM8RebootPerformed;

        /// <summary>
        /// Raises the <see cref="E:EFM8RebootPerformed" /> event.
        /// </summary>
        /// <param name="e">The <see cref="RebootEventArgs"/> instance containing the event data.</param>
        private void EFM8RebootPerformedEvent(RebootEventArgs e)
        {
            var local = this.EFM8RebootPerformed;

            if (local != null)
            {
                local(this, e);
            }
        }

        /// <summary>
        /// Tries the reboot EFM8.
        /// </summary>
        protected void TryRebootEFM8()
        {
            // A forced reboot runs inside its own sequence. The finally block ends the sequence
            // even when TryReboot throws, and the exception still reaches the caller.
            int atomicId = this.StartSequence();
            try
            {
                try
                {
                    this.hidCommunicationHandler.EFM8Reboot.TryReboot(false, true, atomicId, this.sequenceCounter);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            finally
            {
                this.EndSequence(atomicId);
            }
        }

        /// <summary>
        /// Reads the status.
        /// </summary>
        /// <returns>
        /// The incoming settings.
        /// </returns>
        public abstract Settings.IncomingStateSettings ReadStatus();

        /// <summary>
        /// Reads the status.
        /// </summary>
        /// <param name="atomicId">The atomic identifier.</param>
        /// <returns>
        /// The incoming state settings.
        /// </returns>
        public abstract Settings.IncomingStateSettings ReadStatus(int atomicId);

        /// <summary>
        /// Reads the cooling settings.
        /// </summary>
        /// <param name="atomicId">The atomic identifier.</param>
        /// <returns>
        /// Outgoing Pump Fan Settings.
        /// </returns>
        public abstract Settings.OutgoingPumpFanSettings ReadCoolingSettings(int atomicId);

        /// <summary>
        /// Sets the fan and pump settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="atomicId">The atomic identifier.</param>
        public abstract void SetFanAndPumpSettings(Settings.OutgoingPumpFanSettings settings, int atomicId);
    }
}
