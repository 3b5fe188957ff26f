// Stand-in for a Platinum liquid cooler (vid 1b1c, e.g. pid 0c18), as 015 talks to it over HID.
// It answers 015's 64-byte frames (length 63, sequence | command, ..., CRC-8 over bytes 1..62 in
// the last byte) from its own state: a pump/fan frame sets pump mode, fan modes, fixed PWM/RPM,
// curves and the safety profile; LED frames set the mode, palette and indexes; a status request
// gets the state computed now: the liquid temperature moves towards a level set by the load
// and the cooling, curve fans follow the liquid temperature, and speeds follow PWM. A frame
// with a wrong CRC is refused (status CRC error) and changes nothing. The XMC bootloader takes a
// firmware image block by block (Enter, Erase, Program, Run, answered with the bootloader codes
// 015 knows) and restarts with the version found in the image's first two bytes.
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.StandIns.Hid;

namespace CyvaVan.StandIns.PlatinumCooler
{
    public class PlatinumCoolerStandIn : StandInHidDevice
    {
        public const int VendorId = 0x1b1c;
        private const int ReportLength = 65;
        private const int FrameLength = 64;
        private const byte XmcPayloadLength = 63;

        private const byte StatusSuccess = 0x00;
        private const byte StatusCrcError = 0x20;

        private const byte BootSuccess = 0x50;
        private const byte BootErasingSuccess = 0x55;
        private const byte BootVerificationError = 0xF9;
        private const byte BootProgrammingError = 0xFA;
        private const byte BootInvalidAddress = 0xFC;
        private const byte BootChecksumError = 0xFD;
        private const byte BootInvalidMode = 0xFE;
        private const byte BootInvalidBlockType = 0xFF;

        private const int MaxFanRpm = 2400;
        private const float AmbientTemperature = 25f;

        private static readonly ushort[] PumpRpmByMode = { 1800, 2300, 2800 };

        private readonly FanState[] fans = { new FanState(), new FanState() };
        private readonly byte[] ledModeFrame = new byte[FrameLength];
        private DateTime lastUpdate = DateTime.UtcNow;
        private ushort packetCount;
        private bool corruptNextReply;

        private bool inBootloader;
        private bool erased;
        private byte[] image;

        public PlatinumCoolerStandIn(int productId, string serial)
            : base(VendorId, productId, serial, "Platinum cooler stand-in", ReportLength)
        {
            FirmwareVersion = 0x12;
            FirmwareRevision = 0x03;
            LiquidTemperature = AmbientTemperature + 5;
            PumpMode = 1;
            CountdownTimer = 20;
            SafetyProfile = new byte[] { 45, 50, 55, 65 };
            PaletteIndexes = new byte[80];
            PaletteColors = new byte[80 * 3];
            for (int i = 0; i < ledModeFrame.Length; i++)
            {
                ledModeFrame[i] = 0xFF;
            }
        }

        public byte FirmwareVersion { get; private set; }

        public byte FirmwareRevision { get; private set; }

        /// <summary>
        /// CPU load in percent; the heat it puts into the loop raises the liquid temperature.
        /// </summary>
        public int Load { get; set; }

        public float LiquidTemperature { get; private set; }

        public byte PumpMode { get; private set; }

        public byte CountdownTimer { get; private set; }

        /// <summary>
        /// Deactivate, activate, ramp start and maximum temperatures.
        /// </summary>
        public byte[] SafetyProfile { get; private set; }

        public int StoredToEepromCount { get; private set; }

        public int RefusedFrames { get; private set; }

        public byte[] PaletteIndexes { get; private set; }

        /// <summary>
        /// Blue, green, red per palette entry.
        /// </summary>
        public byte[] PaletteColors { get; private set; }

        public bool DirectLedMode { get; private set; }

        public int LedCyclesCount
        {
            get { return Enumerable.Range(0, 6).Count(i => ledModeFrame[22 + i * 5] != 0 && ledModeFrame[22 + i * 5] != 0xFF); }
        }

        /// <summary>
        /// Brightness in percent of the last LED mode.
        /// </summary>
        public int LedBrightness
        {
            get { return (ledModeFrame[52] * 100 + 127) / 255; }
        }

        /// <summary>
        /// Share of the firmware image taken by the bootloader, in percent.
        /// </summary>
        public int FirmwareProgress { get; private set; }

        public byte FanMode(int index) { return fans[index].Mode; }

        public ushort FanRpm(int index) { return fans[index].Rpm; }

        public byte[] FanCurveTemperatures(int index) { return fans[index].CurveTemps.ToArray(); }

        /// <summary>
        /// Makes the next reply carry a wrong CRC, as a disturbed link would.
        /// </summary>
        public void CorruptNextReply()
        {
            corruptNextReply = true;
        }

        protected internal override IEnumerable<byte[]> OnOutputReport(byte[] report)
        {
            var frame = new byte[FrameLength];
            Buffer.BlockCopy(report, 1, frame, 0, Math.Min(FrameLength, report.Length - 1));

            if (frame[0] == 0x00)
            {
                // Bridge commands (baud rate, XMC off/on, "REBOOT") restart the controller and
                // are not answered.
                inBootloader = false;
                yield break;
            }

            if (frame[0] != XmcPayloadLength)
            {
                yield return Reply(BootloaderFrame(frame));
                yield break;
            }

            if (inBootloader)
            {
                yield return Reply(new[] { BootInvalidMode });
                yield break;
            }

            packetCount++;
            Update();
            if (Crc8(frame, 1, 62) != frame[63])
            {
                RefusedFrames++;
                yield return Reply(StatusFrame(frame[1], StatusCrcError));
                yield break;
            }

            int command = frame[1] & 0x07;
            switch (command)
            {
                case 0:
                    if (frame[2] == 0xFF)
                    {
                        yield return Reply(ReadReply(frame));
                        yield break;
                    }

                    SetPumpFan(frame);
                    break;
                case 1:
                    SetLedMode(frame);
                    break;
                case 2:
                case 3:
                    for (int i = 0; i < 40; i++)
                    {
                        PaletteIndexes[(command - 2) * 40 + i] = frame[2 + i];
                    }

                    break;
                default:
                    Buffer.BlockCopy(frame, 2, PaletteColors, (command - 4) * 60, 60);
                    break;
            }

            Update();
            yield return Reply(StatusFrame(frame[1], StatusSuccess));
        }

        private byte[] ReadReply(byte[] request)
        {
            switch (request[3])
            {
                case 0xF8:
                    return CoolingConfigFrame(request[1]);
                case 0xF9:
                    var led = (byte[])ledModeFrame.Clone();
                    led[0] = XmcPayloadLength;
                    led[1] = request[1];
                    return led;
                default:
                    return StatusFrame(request[1], StatusSuccess);
            }
        }

        private void SetPumpFan(byte[] frame)
        {
            CountdownTimer = frame[2];
            if (frame[6] == 0 && frame[5] == 0x05)
            {
                SafetyProfile = new[] { frame[7], frame[8], frame[9], frame[10] };
            }

            for (int i = 0; i < fans.Length; i++)
            {
                int b = 11 + i * 6;
                if (frame[b] != 0xFF)
                {
                    fans[i].Mode = frame[b];
                    fans[i].TargetRpm = BitConverter.ToUInt16(frame, b + 1);
                    fans[i].ExternalTemperature = BitConverter.ToUInt16(frame, b + 3) / 256f;
                    fans[i].TargetPwm = frame[b + 5];
                }
            }

            if (frame[23] != 0xFF && frame[23] < PumpRpmByMode.Length)
            {
                PumpMode = frame[23];
            }

            if (frame[29] != 0xFF)
            {
                int points = Math.Min((int)frame[29], 7);
                for (int i = 0; i < fans.Length; i++)
                {
                    int b = 30 + i * 14;
                    if (frame[b] == 0xFF)
                    {
                        continue;
                    }

                    for (int p = 0; p < points; p++)
                    {
                        fans[i].CurveTemps[p] = frame[b + p * 2];
                        fans[i].CurvePwms[p] = frame[b + p * 2 + 1];
                    }
                }
            }

            if (frame[3] == 0x55)
            {
                StoredToEepromCount++;
            }
        }

        private void SetLedMode(byte[] frame)
        {
            DirectLedMode = frame[2] == 1;
            Buffer.BlockCopy(frame, 0, ledModeFrame, 0, FrameLength);
        }

        /// <summary>
        /// Moves the state on by the time passed: the liquid settles towards ambient plus the
        /// load's heat less what pump and fans carry away; fans then take their PWM from their
        /// mode and the speeds follow.
        /// </summary>
        private void Update()
        {
            var now = DateTime.UtcNow;
            double seconds = Math.Min(10, (now - lastUpdate).TotalSeconds);
            lastUpdate = now;

            float cooling = (float)fans.Average(f => f.Pwm) / 255f * 6f + PumpMode * 1.5f;
            float target = AmbientTemperature + Load * 0.25f + 8f - cooling;
            LiquidTemperature += (float)((target - LiquidTemperature) * (1 - Math.Exp(-seconds / 5.0)));

            foreach (var fan in fans)
            {
                switch (fan.Mode)
                {
                    case 2: // fixed PWM
                    case 3:
                        fan.Pwm = fan.TargetPwm;
                        break;
                    case 4: // fixed RPM
                    case 5:
                        fan.Pwm = (byte)Math.Min(255, fan.TargetRpm * 255 / MaxFanRpm);
                        break;
                    case 1: // curve on an external temperature
                    case 9:
                        fan.Pwm = fan.Interpolate(fan.ExternalTemperature);
                        break;
                    default: // curve on the liquid temperature
                        fan.Pwm = fan.Interpolate(LiquidTemperature);
                        break;
                }

                fan.Rpm = (ushort)(fan.Pwm * MaxFanRpm / 255);
            }
        }

        private byte[] StatusFrame(byte sequence, byte status)
        {
            var frame = new byte[FrameLength];
            frame[0] = 0xFF;
            frame[1] = sequence;
            frame[2] = FirmwareVersion;
            frame[3] = FirmwareRevision;
            frame[4] = status;
            Buffer.BlockCopy(BitConverter.GetBytes(packetCount), 0, frame, 5, 2);
            Buffer.BlockCopy(BitConverter.GetBytes((short)(LiquidTemperature * 256)), 0, frame, 7, 2);
            frame[9] = CountdownTimer;
            for (int i = 0; i < fans.Length; i++)
            {
                int b = 10 + i * 7;
                frame[b] = fans[i].Mode;
                frame[b + 1] = fans[i].TargetPwm;
                Buffer.BlockCopy(BitConverter.GetBytes(fans[i].TargetRpm), 0, frame, b + 2, 2);
                frame[b + 4] = fans[i].Pwm;
                Buffer.BlockCopy(BitConverter.GetBytes(fans[i].Rpm), 0, frame, b + 5, 2);
            }

            ushort pumpRpm = PumpRpmByMode[PumpMode];
            byte pumpPwm = (byte)(pumpRpm * 255 / 3000);
            frame[24] = PumpMode;
            frame[25] = pumpPwm;
            Buffer.BlockCopy(BitConverter.GetBytes(pumpRpm), 0, frame, 26, 2);
            frame[28] = pumpPwm;
            Buffer.BlockCopy(BitConverter.GetBytes(pumpRpm), 0, frame, 29, 2);
            frame[31] = 0;
            return frame;
        }

        private byte[] CoolingConfigFrame(byte sequence)
        {
            var frame = Enumerable.Repeat((byte)0xFF, FrameLength).ToArray();
            frame[0] = XmcPayloadLength;
            frame[1] = sequence;
            frame[2] = CountdownTimer;
            frame[6] = 0;
            Buffer.BlockCopy(SafetyProfile, 0, frame, 7, 4);
            for (int i = 0; i < fans.Length; i++)
            {
                int b = 11 + i * 6;
                frame[b] = fans[i].Mode;
                Buffer.BlockCopy(BitConverter.GetBytes(fans[i].TargetRpm), 0, frame, b + 1, 2);
                Buffer.BlockCopy(BitConverter.GetBytes((ushort)(fans[i].ExternalTemperature * 256)), 0, frame, b + 3, 2);
                frame[b + 5] = fans[i].TargetPwm;
            }

            frame[23] = PumpMode;
            frame[29] = 7;
            for (int i = 0; i < fans.Length; i++)
            {
                for (int p = 0; p < 7; p++)
                {
                    frame[30 + i * 14 + p * 2] = fans[i].CurveTemps[p];
                    frame[30 + i * 14 + p * 2 + 1] = fans[i].CurvePwms[p];
                }
            }

            return frame;
        }

        /// <summary>
        /// The XMC bootloader: block type in byte 0, CRC-8 of bytes 1..62 in byte 63.
        /// </summary>
        private byte[] BootloaderFrame(byte[] frame)
        {
            if (Crc8(frame, 1, 62) != frame[63])
            {
                return new[] { BootChecksumError };
            }

            switch (frame[0])
            {
                case 0x01: // enter, with the image length
                    inBootloader = true;
                    erased = false;
                    image = new byte[BitConverter.ToUInt32(frame, 1)];
                    FirmwareProgress = 0;
                    return new[] { BootSuccess };
                case 0x02: // erase
                    if (!inBootloader)
                        return new[] { BootInvalidMode };
                    erased = true;
                    return new[] { BootErasingSuccess };
                case 0x03: // program a block
                    if (!inBootloader)
                        return new[] { BootInvalidMode };
                    if (!erased)
                        return new[] { BootProgrammingError };
                    int address = (int)BitConverter.ToUInt32(frame, 1);
                    int count = frame[5];
                    if (count > 56 || address + count > image.Length)
                        return new[] { BootInvalidAddress };
                    Buffer.BlockCopy(frame, 6, image, address, count);
                    FirmwareProgress = (address + count) * 100 / image.Length;
                    return new[] { BootSuccess };
                case 0x04: // run the new firmware once it verifies
                    if (!inBootloader)
                        return new[] { BootInvalidMode };
                    if (Crc8(image, 0, image.Length) != frame[1])
                        return new[] { BootVerificationError };
                    inBootloader = false;
                    if (image.Length >= 2)
                    {
                        FirmwareVersion = image[0];
                        FirmwareRevision = image[1];
                    }

                    return new[] { BootSuccess };
                default:
                    return new[] { BootInvalidBlockType };
            }
        }

        /// <summary>
        /// Wraps a reply into an input report: report id 0, then the frame with its CRC-8.
        /// </summary>
        private byte[] Reply(byte[] frame)
        {
            var full = new byte[FrameLength];
            Buffer.BlockCopy(frame, 0, full, 0, Math.Min(frame.Length, FrameLength));
            full[63] = Crc8(full, 1, 62);
            if (corruptNextReply)
            {
                full[63] ^= 0x5A;
                corruptNextReply = false;
            }

            var report = new byte[ReportLength];
            Buffer.BlockCopy(full, 0, report, 1, FrameLength);
            return report;
        }

        /// <summary>
        /// CRC-8-CCITT: polynomial 0x07, initial value 0.
        /// </summary>
        public static byte Crc8(byte[] data, int offset, int length)
        {
            byte crc = 0;
            for (int i = offset; i < offset + length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x80) != 0 ? (byte)((crc << 1) ^ 0x07) : (byte)(crc << 1);
                }
            }

            return crc;
        }

        private class FanState
        {
            public byte Mode;
            public byte TargetPwm;
            public ushort TargetRpm;
            public float ExternalTemperature;
            public byte Pwm;
            public ushort Rpm;
            public readonly byte[] CurveTemps = { 25, 28, 31, 34, 37, 40, 43 };
            public readonly byte[] CurvePwms = { 51, 77, 102, 128, 153, 204, 255 };

            /// <summary>
            /// The curve's PWM at a temperature, linear between points.
            /// </summary>
            public byte Interpolate(float temperature)
            {
                if (temperature <= CurveTemps[0])
                    return CurvePwms[0];
                for (int i = 1; i < CurveTemps.Length; i++)
                {
                    if (temperature <= CurveTemps[i])
                    {
                        float span = Math.Max(1, CurveTemps[i] - CurveTemps[i - 1]);
                        return (byte)(CurvePwms[i - 1] + (CurvePwms[i] - CurvePwms[i - 1]) * (temperature - CurveTemps[i - 1]) / span);
                    }
                }

                return CurvePwms[CurvePwms.Length - 1];
            }
        }
    }
}
