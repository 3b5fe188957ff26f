/*
 * Moves packets between the host and a Platinum cooling device over one HID stream, and recovers
 * the device when it stops answering. Each public write/read call first waits on a per-device
 * guard. A new sequence number from StartSequence also takes an atomic semaphore, which stays held
 * until EndSequence is called with that number, so calls from other sequences cannot interleave
 * with a multi-call exchange. Frames are padded into output reports behind a leading report ID,
 * and replies have that ID stripped; a recent reply is cached so a status request made right after
 * can reuse it. Every guarded call ends with EFM8Reboot.TryReboot while the guard is still held,
 * and this class keeps that object's read and write exception counters up to date. RebootEFM8
 * escalates through four recovery steps and raises EFM8RebootPerformed when it completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CyvaVan.Common;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Module.PlatinumDevices.Common.EMF8Reboot;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Exceptions;
using CyvaVan.Module.PlatinumDevices.Common.Log;
using CyvaVan.Module.PlatinumDevices.Common.Packets;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Utils;
using HidSharp;

namespace CyvaVan.Module.PlatinumDevices.Common
{
    /// <summary>
    /// Transport layer for communicating with Platinum devices.
    /// </summary>
    internal class PlatinumDeviceHidCommunicationHandler : IDisposable
    {
        /// <summary>
        /// Held from the first guarded call of a sequence until EndSequence for that sequence; a
        /// count of 1 means no sequence owns the device.
        /// </summary>
        private readonly SemaphoreSlim atomicCommandSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Last sequence number handed out; it starts at 1, so the first StartSequence returns 2.
        /// </summary>
        private int atomicCommandSequence = 1;
        /// <summary>
        /// Serialises StartSequence so two callers never receive the same number.
        /// </summary>
        private readonly object commandSequenceLocker = new object();

        // Advice: Don't share reference to hidStream in different connections. It needs to be local to this transport layer

        protected readonly HidDevice hidDevice;

        protected readonly EFM8Reboot efm8Reboot;

        /// <summary>
        /// Static, so every constructor call replaces the one instance that all handlers read,
        /// including the iteration counts and step 1 settings used by RebootEFM8.
        /// </summary>
        public static RebootFeatures RebootFeatures { get; private set; }

        /// <summary>
        /// Per-call lock keyed by the device path; WaitGuard waits on it and ReleaseGuard releases
        /// it around every guarded write/read.
        /// </summary>
        protected readonly OnlyDeviceGuardWrapper guardWrapper;

        protected readonly CoolingLogger logger;

        public PlatinumDeviceHidCommunicationHandler(DeviceInstance deviceInstance, HidDevice hidDevice)
        {
            this.logger = new CoolingLogger(deviceInstance);

            this.sleepMetrics = new AdaptiveSleepMetrics(this.logger);

            this.hidDevice = hidDevice;
            this.guardWrapper = new OnlyDeviceGuardWrapper(hidDevice.DevicePath);

            PlatinumDeviceHidCommunicationHandler.RebootFeatures = new RebootFeatures();

            this.efm8Reboot = new EFM8Reboot(this);
        }

        /// <summary>
        /// Opened lazily by EnsureOpened and set to null by Close; any read or write failure closes
        /// it, so the next call opens a fresh stream.
        /// </summary>
        protected HidStream hidStream;

        public HidDevice HidDevice
        {
            get
            {
                return this.hidDevice;
            }
        }

        /// <summary>
        /// Time of the last successful ReadBuffer; WriteAndReadStatus reuses the cached reply only
        /// within one second of it.
        /// </summary>
        public DateTime IncomingPacketDateReaded { get; private set; }

        /// <summary>
        /// Times each HID write and yields the extra delay waited after it.
        /// </summary>
        protected AdaptiveSleepMetrics sleepMetrics;

        public EFM8Reboot EFM8Reboot 
        {
            get
            {
                return this.efm8Reboot;
            }
        }

        /// <summary>
        /// Last reply kept for reuse by WriteAndReadStatus; WriteOnly keeps a reply only when it
        /// passes VerifySilent, and ReadBuffer clears it on every successful read.
        /// </summary>
        private byte[] incomingPacket;

        /// <summary>
        /// Sequence that currently owns atomicCommandSemaphore; 0 until the first sequenced call.
        /// </summary>
        private int actualCommandSequence;

        /// <summary>
        /// Recovery steps indexed by step number minus one; built once by InitRebootSteps.
        /// </summary>
        private List<Func<HidStream, PlatinumDeviceSequenceCounter, int, int, bool>> rebootSteps;

        public int StartSequence()
        {
            lock (this.commandSequenceLocker)
            {
                this.atomicCommandSequence++;
                // 0 is skipped, so a handed-out number never equals the initial
                // actualCommandSequence of 0, which WaitGuard would treat as already owning the
                // semaphore.
                if (this.atomicCommandSequence == 0)
                {
                    this.atomicCommandSequence = 1;
                }

                return this.atomicCommandSequence;
            }
        }

        /// <summary>
        /// Releases the atomic semaphore only for the sequence that owns it. The CurrentCount check
        /// keeps the count from rising above 1 when EndSequence runs twice, because
        /// SemaphoreSlim(1) sets no maximum count.
        /// </summary>
        public void EndSequence(int sequence)
        {
            if (sequence == this.actualCommandSequence)
            {
                if (this.atomicCommandSemaphore.CurrentCount == 0)
                {
                    this.atomicCommandSemaphore.Release();
                }
            }
        }

        /// <summary>
        /// A call made with the owning sequence skips the semaphore, so several calls of one
        /// sequence pass while other sequences block; every call still waits on guardWrapper.
        /// </summary>
        private void WaitGuard(int sequence)
        {
            if (sequence != this.actualCommandSequence)
            {
                this.atomicCommandSemaphore.Wait();

                this.actualCommandSequence = sequence;
            }

            this.guardWrapper.Wait();
        }

        /// <summary>
        /// Releases the per-call guard, then calls EndSequence(0), which frees the atomic semaphore
        /// only while the owning sequence is 0; a number from StartSequence stays owned until its
        /// own EndSequence.
        /// </summary>
        private void ReleaseGuard()
        {
            this.guardWrapper.Release();

            this.EndSequence(0);
        }

        /// <summary>
        /// Method writes outgoing packet to the device frame by frame and keeps the last verified response.
        /// </summary>
        public void WriteOnly(IOutgoingPacket outgoingPacket, int atomicId, bool withRetry = true)
        {
            // One read follows every frame so that each reply is consumed. A read failure or an
            // unverified reply only clears the cache, while a write failure leaves the loop and
            // propagates after the finally block.
            try
            {
                this.WaitGuard(atomicId);

                foreach (var frame in outgoingPacket.Frames)
                {
                    this.WriteBuffer(frame, withRetry);

                    try
                    {
                        incomingPacket = ReadBuffer(withRetry);

                        if (!IncomingPacketBase.VerifySilent(incomingPacket))
                        {
                            incomingPacket = null;
                        }
                    }
                    catch { }
                }
            }
            finally
            {
                // Runs even when a write threw, and before the guard is released, so whatever
                // TryReboot does happens while this call still holds the guard.
                this.efm8Reboot.TryReboot(false, outgoingPacket.SequenceCounter);

                this.ReleaseGuard();
            }
        }

        /// <summary>
        /// Sends only the first frame and returns the reply with its report ID stripped, unless a
        /// reply cached within the last second can be returned instead.
        /// </summary>
        public byte[] WriteAndReadStatus(IOutgoingPacket outgoingPacket, int atomicId, bool withRetry = true)
        {
            try
            {
                this.WaitGuard(atomicId);

                // The cache is not cleared when it is served, so every call within the second gets
                // a copy. Example: a reply read 0.7 s earlier is returned as a clone; one read 1.2
                // s earlier causes a new request.
                if (this.incomingPacket != null && (DateTime.Now - this.IncomingPacketDateReaded).TotalSeconds < 1)
                {
                    // отдаем данные если четом прочитали при предыдущей записи (записине уходят одна за одной)
                    return incomingPacket.Clone() as byte[];
                }
                else
                {
                    this.WriteBuffer(outgoingPacket.Frames[0], withRetry);
                    // The fresh reply is cached and returned by reference, so a following call
                    // within one second gets a copy of this same array.
                    incomingPacket = ReadBuffer(withRetry);
                    return this.incomingPacket;
                }
            }
            finally
            {
                this.efm8Reboot.TryReboot(false, outgoingPacket.SequenceCounter);

                this.ReleaseGuard();
            }
        }

        /// <summary>
        /// Writes a single frame to the device and returns the result.
        /// </summary>
        /// <param name="outgoingPacket">Outgoing packet with fully populated fields.</param>
        /// <param name="frameId">Frame id.</param>
        public byte[] WriteAndReadFrame(IOutgoingPacket outgoingPacket, int frameId, int atomicId, bool withRetry = true)
        {
            try
            {
                this.WaitGuard(atomicId);

                this.WriteBuffer(outgoingPacket.Frames[frameId], withRetry);
                // The reply is neither verified nor cached, and ReadBuffer clears any reply cached
                // earlier.
                return ReadBuffer(withRetry);
            }
            finally
            {
                this.efm8Reboot.TryReboot(false, outgoingPacket.SequenceCounter);

                this.ReleaseGuard();
            }
        }

        private void WriteBuffer(byte[] data, bool withRetry = true)
        {
            EnsureOpened();

            try
            {
                // If the device reports no output report length, nothing is written and no error
                // is raised.
                if (this.hidDevice.MaxOutputReportLength > 0)
                {
                    // Reports go out at the device's full output length, with report ID 0 in byte
                    // 0 and the frame from byte 1 on. Example: a length of 65 and a 10-byte frame
                    // give 0, then the 10 frame bytes, then 54 zero bytes.
                    var packet = new byte[this.hidDevice.MaxOutputReportLength];
                    packet[0] = 0;
                    var bytesToCopy = Math.Min(data.Length, packet.Length - 1);
                    Buffer.BlockCopy(data, 0, packet, 1, data.Length);

                    this.WriteBufferWithRetry(packet, withRetry);

                    // Only the write counters change here. WriteBufferWithRetry logs and rethrows
                    // its own exceptions, so this catch also runs when the HID write fails.
                    this.efm8Reboot.WritingExceptionCounter = 0;
                }
            }
            catch (Exception)
            {
                // Closing drops a possibly broken stream; the next WriteBuffer or ReadBuffer
                // reopens it.
                this.Close();
                this.efm8Reboot.WritingExceptionCounter++;

                throw;
            }
        }

        private void WriteBufferWithRetry(byte[] buff, bool withRetry)
        {
            try
            {
                // The write is timed so AdaptiveSleepMetrics can compute the pause taken after it;
                // a positive result is waited out with PrecisionDelay before returning.
                this.sleepMetrics.Start();
                this.hidStream.Write(buff);
                this.sleepMetrics.Stop();

                var delayMS = this.sleepMetrics.Calculate();
                if (delayMS > 0)
                {
                    PrecisionDelay.Wait(delayMS);
                }
            }
            catch (Exception ex)
            {
                // Stop also runs on failure, so every Start is paired with a Stop.
                this.sleepMetrics.Stop();
                this.logger.Error("WriteBufferWithRetry -> " + ex.Message);
                throw;
            }
        }

        private byte[] ReadBuffer(bool withRetry = true)
        {
            EnsureOpened();

            try
            {
                var buff = ReadBufferWithRetry(withRetry);

                // Strips the leading report ID by copying from index 1 of the input report to the
                // start of a buffer sized to the output report length. Example: a 65-byte report
                // with a 65-byte output length yields its 64 data bytes followed by one zero byte.
                var packet = new byte[hidDevice.MaxOutputReportLength];
                Buffer.BlockCopy(buff, 1, packet, 0, buff.Length - 1);

                IncomingPacketDateReaded = DateTime.Now;
                this.incomingPacket = null;

                // A successful read resets the read-failure count; each failing read below adds
                // one.
                this.efm8Reboot.ReadingExceptionCounter = 0;

                return packet;
            }
            catch (Exception)
            {
                this.Close();
                this.efm8Reboot.ReadingExceptionCounter++;

                throw;
            }
        }

        private byte[] ReadBufferWithRetry(bool withRetry)
        {
            try
            {
                // HidSharp's Read returns one input report and throws when the 20 ms ReadTimeout
                // passes without data.
                return this.hidStream.Read();
            }
            catch (Exception ex)
            {
                this.logger.Error("ReadBufferWithRetry -> " + ex.Message);
                throw;
            }
        }

        public void Dispose()
        {
            this.Close();
        }

        /// <summary>
        /// Once the stream is null, further calls do nothing, so Close and Dispose can both run.
        /// </summary>
        public void Close()
        {
            if (this.hidStream != null)
            {
                this.hidStream.Close();
                this.hidStream.Dispose();
                this.hidStream = null;
            }
        }

        protected void EnsureOpened()
        {
            if (this.hidStream == null)
            {
                this.hidStream = this.hidDevice.Open();
                // Timeouts are in milliseconds, so a device that does not answer fails a read or
                // write after about 20 ms, and the calling method then closes the stream.
                this.hidStream.WriteTimeout = 20;
                this.hidStream.ReadTimeout = 20;
            }
        }

        /// <summary>
        /// Drains pending input reports by reading until a read throws, normally the timeout once
        /// nothing is left, then closes the stream. It takes no guard, so nothing here stops it
        /// running alongside guarded calls.
        /// </summary>
        public void FlushAndReadBuffers()
        {
            this.EnsureOpened();
            this.hidStream.Flush();

            try
            {
                while (true)
                {
                    hidStream.Read();
                }
            }
            catch { }

            Close();
        }

        private void InitRebootSteps()
        {
            if (this.rebootSteps == null)
            {
                this.rebootSteps = new List<Func<HidStream, PlatinumDeviceSequenceCounter, int, int, bool>>();
                // The order puts step n at index n-1, which RebootEFM8 relies on.
                this.rebootSteps.Add(PerformRebootStep1);
                this.rebootSteps.Add(PerformRebootStep2);
                this.rebootSteps.Add(PerformRebootStep3);
                this.rebootSteps.Add(PerformRebootStep4);
            }
        }

        private bool PerformRebootStep1(HidStream stream, PlatinumDeviceSequenceCounter sequenceCounter, int step, int iteration)
        {
            // Gentlest step: it can ask for status once, log and ignore a PlatinumDeviceException
            // from parsing, then wait Step1Delay ms. Any other exception, including a failed write
            // or read, fails the step without verification.
            var ms = RebootFeatures.Step1Delay;

            DebugStep(step, iteration, $"Single write, throw away result and wait {ms} ms");
            try
            {
                this.EnsureOpened();

                if (RebootFeatures.Step1AskStatus)
                {
                    // first write ask status
                    DebugStep(step, iteration, "Ask status packet...");
                    this.WriteBuffer(new OutgoingSyncPacket(sequenceCounter).Frames[0]);
                    DebugStep(step, iteration, "Done");

                    DebugStep(step, iteration, "Read status packet...");
                    var l = new IncomingStatePacket(CommandCode.GetStatus, this.ReadBuffer());
                    DebugStep(step, iteration, "Done");

                    try
                    {
                        l.ToSettings();
                    }
                    catch (PlatinumDeviceException e)
                    {
                        DebugStep(ConsoleColor.DarkRed, step, iteration, "Got a warning: " + e.ToString());
                    }
                }

                DebugStep(step, iteration, $"Wait {ms} ms...");
                Thread.Sleep(ms);
                DebugStep(step, iteration, "Done");
            }
            catch (Exception e)
            {
                DebugStep(ConsoleColor.DarkRed, step, iteration, "Got an exception: " + e.ToString());
                DebugStep(ConsoleColor.Red, step, iteration, "Step failed");

                return false;
            }

            return VerifyRebootStep(sequenceCounter, step, iteration);
        }

        private bool PerformRebootStep2(HidStream stream, PlatinumDeviceSequenceCounter sequenceCounter, int step, int iteration)
        {
            DebugStep(step, iteration, "Active flush (switching baud-rate)");

            try
            {
                this.EnsureOpened();

                DebugStep(step, iteration, "Changing the baud-rate to slow...");
                // These three-byte reports go straight to hidStream, bypassing WriteBuffer's
                // padding, its adaptive delay and the exception counters.
                hidStream.Write(new byte[] { 0x00, 0x00, 0x80 });
                DebugStep(step, iteration, "Done");

                DebugStep(step, iteration, "Changing the baud-rate to fast...");
                hidStream.Write(new byte[] { 0x00, 0x00, 0xc0 });
                DebugStep(step, iteration, "Done");
            }
            catch (Exception e)
            {
                DebugStep(ConsoleColor.DarkRed, step, iteration, "Got an exception: " + e.ToString());
                DebugStep(ConsoleColor.Red, step, iteration, "Step failed");

                return false;
            }

            return VerifyRebootStep(sequenceCounter, step, iteration);
        }

        private bool PerformRebootStep3(HidStream stream, PlatinumDeviceSequenceCounter sequenceCounter, int step, int iteration)
        {
            DebugStep(step, iteration, "Reset XMC chip only");

            try
            {
                this.EnsureOpened();

                DebugStep(step, iteration, "Turning XMC off...");
                hidStream.Write(new byte[] { 0x00, 0x00, 0x40 });
                DebugStep(step, iteration, "Done");

                DebugStep(step, iteration, "Wait 250 ms...");
                // The chip is left off for 250 ms before it is turned back on.
                Thread.Sleep(250);
                DebugStep(step, iteration, "Done");

                DebugStep(step, iteration, "Turning the XMC on with high baud-rate...");
                hidStream.Write(new byte[] { 0x00, 0x00, 0xc0 });
                DebugStep(step, iteration, "Done");
            }
            catch (Exception e)
            {
                DebugStep(ConsoleColor.DarkRed, step, iteration, "Got an exception: " + e.ToString());
                DebugStep(ConsoleColor.Red, step, iteration, "Step failed");

                return false;
            }

            return VerifyRebootStep(sequenceCounter, step, iteration);
        }

        private bool PerformRebootStep4(HidStream stream, PlatinumDeviceSequenceCounter sequenceCounter, int step, int iteration)
        {
            DebugStep(step, iteration, "Reboot EFM8 and XMC");

            try
            {
                this.EnsureOpened();

                DebugStep(step, iteration, "Sending the reboot packet...");
                // Written raw like the other step commands. The stream is then closed and 2 s
                // allowed, and VerifyRebootStep reopens the stream through WriteBuffer.
                var restartBl = new byte[] { 0, 0, 0x52, 0x45, 0x42, 0x4f, 0x4f, 0x54, 0 };
                hidStream.Write(restartBl);
                DebugStep(step, iteration, "Done");

                DebugStep(step, iteration, "Closing HID stream");
                this.Close();
                DebugStep(step, iteration, "Done");

                DebugStep(step, iteration, "Wait 2000 ms");
                Thread.Sleep(2000);
                DebugStep(step, iteration, "Done");
            }
            catch (Exception e)
            {
                // If the HID reboot fails, the stream is closed and the SimpleIO path is tried
                // instead. Errors from that path are swallowed, and verification runs either way.
                DebugStep(ConsoleColor.DarkRed, step, iteration, "Got an exception: " + e.ToString());

                DebugStep(step, iteration, "Rebooting EFM8... Closing HID stream");

                try
                {
                    this.Close();
                    this.RebootEFM8WithSimpleIO();
                }
                catch { }
            }

            return VerifyRebootStep(sequenceCounter, step, iteration);
        }

        /// <summary>
        /// Sends a sync packet and parses the reply as a status packet. The step passes only when
        /// the parsed status is Success, and any exception counts as failure; WriteBuffer reopens
        /// the stream if a step closed it.
        /// </summary>
        private bool VerifyRebootStep(PlatinumDeviceSequenceCounter sequenceCounter, int step, int iteration)
        {
            DebugStep(step, iteration, "Verify device status...");

            bool status = false;
            try
            {
                this.WriteBuffer(new OutgoingSyncPacket(sequenceCounter).Frames[0]);
                var l = new IncomingStatePacket(CommandCode.GetStatus, this.ReadBuffer());
                var s = l.ToSettings();

                DebugStep(ConsoleColor.DarkGreen, step, iteration, $"Verifying of status completed with status '{s.Status}'");

                status = s.Status == PacketStatus.Success;
            }
            catch (Exception e)
            {
                DebugStep(ConsoleColor.DarkRed, step, iteration, "Verifying of status got an exception: " + e.ToString());
            }

            DebugStep(status ? ConsoleColor.Green : ConsoleColor.Red, step, iteration, status ? "Step completed successfully" : "Step failed");

            return status;
        }

        /// <summary>
        /// Reboots the EFM8/XMC chips.
        /// </summary>
        public bool RebootEFM8(bool withGuard, int atomicId, PlatinumDeviceSequenceCounter sequenceCounter)
        {
            bool result = false;
            var lastStep = -1;

            Debug(ConsoleColor.Yellow, "Rebooting EFM8/XMC...");

            // Opened outside the try, so a failure to open propagates to the caller with no
            // logging and no event.
            this.EnsureOpened();

            try
            {
                this.InitRebootSteps();

                // withGuard false leaves the guard to the caller.
                if (withGuard)
                {
                    this.WaitGuard(atomicId);
                }

                // Steps run in order from 1 to 4, each repeated up to its configured iteration
                // count, and both loops stop after the first verified step. Example: with 2
                // iterations per step, step 1 failing twice and step 2 passing first time gives
                // lastStep 2, so fullReboot is false. A step with 0 iterations is skipped but
                // still recorded in lastStep.
                for (int step = 1; step <= 4 && result == false; step++)
                {
                    var iterations = RebootFeatures.GetByRebootStep(step);

                    for (int iteration = 1; iteration <= iterations && result == false; iteration++)
                    {
                        result |= rebootSteps[step - 1](hidStream, sequenceCounter, step, iteration);
                    }

                    lastStep = step;
                }

                // Once the loops finish without throwing, result is true even when every step
                // failed verification: steps 3 and 4 have reset the chips all the same, and the
                // event below must have the settings sent again. Only an exception leaves it false.
                result = true;
            }
            catch (Exception e)
            {
                Debug(ConsoleColor.Red, "Rebooting EFM8 got an exception: " + e.ToString());
            }
            finally
            {
                if (withGuard)
                {
                    this.ReleaseGuard();
                }
            }

            if (result)
            {
                // Reaching step 3 or 4 counts as a full reboot, whether or not that step verified.
                var fullReboot = lastStep >= 3;

                Debug(ConsoleColor.Cyan, $"Last performed step #{lastStep}, device rebooted = {fullReboot}");

                // Raised only when result is true, after the finally block has ended any guard
                // taken here.
                EFM8RebootPerformedEvent(new RebootEventArgs(fullReboot));
            }

            return result;
        }


        /// <summary>
        /// EFM8 reboot trick with software I/O.
        /// </summary>
        public bool RebootEFM8WithSimpleIO()
        {
            bool result = false;

            try
            {
                logger.Info("Rebooting EFM8 with SimpleIO...");

                // Opens the device through SimpleIO by product ID; the reboot bytes are written,
                // and true returned, only when Open reports success.
                var device = EMF8Reboot.SimpleIO.SimpleIO.Open((ushort)this.hidDevice.ProductID, 0);
                if (device)
                {
                    var restartBl = new byte[] { 0x00, 0x52, 0x45, 0x42, 0x4f, 0x4f, 0x54, 0x00 };
                    EMF8Reboot.SimpleIO.SimpleIO.USB.Write(restartBl);

                    logger.Info("Rebooting EFM8 with SimpleIO... Done");

                    result = true;
                }
            }
            catch (Exception e)
            {
                logger.Info("Rebooting EFM8 with SimpleIO got an exception: " + e.ToString());
            }
            finally
            {
                // Close and the 2000 ms wait run even when opening or writing failed, so every
                // call takes at least two seconds.
                logger.Info("Rebooting EFM8 with SimpleIO... Closing HID stream");
                EMF8Reboot.SimpleIO.SimpleIO.Close();

                logger.Info("Rebooting EFM8 with SimpleIO... Wait 2000 ms");
                Thread.Sleep(2000);
            }

            return result;
        }

        /// <summary>
        /// Occurs when the EFM8 reboot has been performed.
        /// </summary>
        public event EventHandler<RebootEventArgs> EFM8RebootPerformed;

        private void EFM8RebootPerformedEvent(RebootEventArgs e)
        {
            // Does nothing when no handler is subscribed.
            if (EFM8RebootPerformed != null)
                EFM8RebootPerformed(this, e);
        }

        private void Debug(string message)
        {
            logger.Info($"Reboot EFM8: {message}");
        }

        private void Debug(ConsoleColor color, string message)
        {
            // The colour is set only for the duration of the log call and reset afterwards; the
            // step overload below does the same.
            Console.ForegroundColor = color;
            Debug(message);
            Console.ResetColor();
        }

        private void DebugStep(int step, int iteration, string message)
        {
            logger.Info($"Reboot EFM8: Step #{step}-{iteration}: {message}");
        }

        private void DebugStep(ConsoleColor color, int step, int iteration, string message)
        {
            Console.ForegroundColor = color;
            DebugStep(step, iteration, message);
            Console.ResetColor();
        }
    }
}
