// Stand-in for a Pro family fan and LED controller (Barbuda, Antigua, Jotun, Revenant, SpecOmega, Kauai, Surtur,
// Snark, Crystal, Borealis, Lightsabers) and its bootloader, which are not on these machines. It answers the
// command bytes 014 writes from state those writes change: fans follow the power, speed or temperature curve
// set on them, temperatures and voltages drift, LED writes land in the strips, and the bootloader takes a
// firmware image block by block (the first three bytes of an image are its version).
namespace CyvaVan.Stubs.HidDevices
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using CyvaVan.Common.DevicesDefinitions.Common;

    public class StandInProDevice : IStandInReportHandler
    {
        public const byte StatusOk = 0x00;
        public const byte StatusInvalidCommand = 0x01;
        public const byte StatusInvalidPortIndex = 0x10;
        public const byte StatusSensorAbsent = 0x11;
        public const byte StatusInvalidArgument = 0x12;

        private const int VendorId = 0x1b1c;
        private const int FanCount = 6;
        private const int TempCount = 4;
        private const int StripCount = 2;
        private const double MaxRpm = 2000;
        private const double FanTimeConstantSeconds = 0.25;

        private readonly object sync = new object();
        private readonly DateTime start = DateTime.UtcNow;
        private readonly StandInHidDevice applicationDevice;
        private readonly StandInHidDevice bootloaderDevice;

        private readonly byte[] tempStates = { 1, 1, 0, 0 };
        private readonly double[] baseTemps = { 31.0, 36.5, 0, 0 };
        private readonly double[] railVolts = { 12.05, 5.02, 3.31 };
        private readonly byte[] fanStates = { 2, 2, 2, 1, 0, 0 };
        private readonly Fan[] fans = Enumerable.Range(0, FanCount).Select(i => new Fan()).ToArray();
        private readonly Strip[] strips = Enumerable.Range(0, StripCount).Select(i => new Strip()).ToArray();

        private byte[] firmwareVersion = { 0, 9, 212 };
        private uint deviceId;
        private bool force3Pin;
        private bool inBootloader;
        private List<byte> image;
        private int imageLength;

        /// <param name="device">the family's product id, e.g. BarbudaDeviceDefinition.DistinguishInfo</param>
        /// <param name="bootloader">the product id of the family's bootloader</param>
        public StandInProDevice(DeviceDistinguishInfo device, DeviceDistinguishInfo bootloader, string serial)
        {
            this.applicationDevice = new StandInHidDevice(this, VendorId, ParsePid(device.Pid), 0x0100, serial);
            // Bootloader version 2.5 is reported as its release number, 205.
            this.bootloaderDevice = new StandInHidDevice(this, VendorId, ParsePid(bootloader.Pid), 205, serial);
        }

        public StandInHidDevice CurrentHidDevice
        {
            get { lock (this.sync) { return this.inBootloader ? this.bootloaderDevice : this.applicationDevice; } }
        }

        public bool InBootloader
        {
            get { lock (this.sync) { return this.inBootloader; } }
            set { lock (this.sync) { this.inBootloader = value; } }
        }

        public string FirmwareVersion
        {
            get { lock (this.sync) { return string.Join(".", this.firmwareVersion); } }
        }

        /// <summary>
        /// Mode of an LED strip as last written (0 off, 1 preset, 2 direct).
        /// </summary>
        public byte GetLedMode(int strip)
        {
            lock (this.sync) { return this.strips[strip].Mode; }
        }

        /// <summary>
        /// LED groups set on a strip, each as the 23 bytes written (index, length, mode, speed, direction,
        /// colour type, temperature id, three colours, three temperatures).
        /// </summary>
        public IList<byte[]> GetLedGroups(int strip)
        {
            lock (this.sync) { return this.strips[strip].Groups.ToList(); }
        }

        /// <summary>
        /// Raised when the device leaves for its bootloader or comes back from it, as a USB device
        /// re-enumerates under the other product id.
        /// </summary>
        public event EventHandler Reenumerated;

        public byte[] Answer(byte[] report)
        {
            var answer = new byte[StandInHidDevice.ReportLength];
            bool switched;
            lock (this.sync)
            {
                var wasInBootloader = this.inBootloader;
                answer[1] = this.inBootloader ? this.AnswerBootloader(report, answer) : this.AnswerApplication(report, answer);
                switched = wasInBootloader != this.inBootloader;
            }

            if (switched)
            {
                this.Reenumerated?.Invoke(this, EventArgs.Empty);
            }

            return answer;
        }

        private byte AnswerApplication(byte[] r, byte[] a)
        {
            var now = (DateTime.UtcNow - this.start).TotalSeconds;
            switch (r[1])
            {
                case 0x02:
                    Array.Copy(this.firmwareVersion, 0, a, 2, 3);
                    return StatusOk;
                case 0x03:
                    PutUInt32(a, 2, this.deviceId);
                    return StatusOk;
                case 0x04:
                    this.deviceId = (uint)((r[2] << 24) | (r[3] << 16) | (r[4] << 8) | r[5]);
                    return StatusOk;
                case 0x05:
                    this.inBootloader = true;
                    return StatusOk;
                case 0x06:
                    a[2] = 2;
                    a[3] = 5;
                    return StatusOk;
                case 0x07:
                    return StatusOk;
                case 0x10:
                    Array.Copy(this.tempStates, 0, a, 2, TempCount);
                    return StatusOk;
                case 0x11:
                    if (r[2] >= TempCount)
                    {
                        return StatusInvalidPortIndex;
                    }

                    if (this.tempStates[r[2]] == 0)
                    {
                        return StatusSensorAbsent;
                    }

                    PutUInt16(a, 2, (int)Math.Round(this.Temperature(r[2], now) * 100));
                    return StatusOk;
                case 0x12:
                    if (r[2] >= this.railVolts.Length)
                    {
                        return StatusInvalidPortIndex;
                    }

                    PutUInt16(a, 2, (int)Math.Round((this.railVolts[r[2]] + (0.01 * Math.Sin(now * (r[2] + 1)))) * 1000));
                    return StatusOk;
                case 0x20:
                    for (var i = 0; i < FanCount; i++)
                    {
                        a[2 + i] = this.force3Pin && this.fanStates[i] == 2 ? (byte)1 : this.fanStates[i];
                    }

                    return StatusOk;
                case 0x21:
                case 0x22:
                case 0x23:
                case 0x24:
                case 0x25:
                case 0x26:
                    return this.AnswerFan(r, a, now);
                case 0x27:
                    this.force3Pin = r[2] != 0;
                    return StatusOk;
                case 0x28:
                case 0x29:
                    if (r[3] >= FanCount)
                    {
                        return StatusInvalidPortIndex;
                    }

                    if (r[1] == 0x28)
                    {
                        this.fans[r[3]].DetectionType = r[4];
                    }

                    a[2] = r[2];
                    a[3] = r[3];
                    a[4] = this.fans[r[3]].DetectionType;
                    return StatusOk;
                case 0x30:
                    a[2] = 1;
                    a[3] = 1;
                    return StatusOk;
                default:
                    return r[1] >= 0x31 && r[1] <= 0x3D ? this.AnswerLed(r, a) : StatusInvalidCommand;
            }
        }

        private byte AnswerFan(byte[] r, byte[] a, double now)
        {
            if (r[2] >= FanCount)
            {
                return StatusInvalidPortIndex;
            }

            var fan = this.fans[r[2]];
            switch (r[1])
            {
                case 0x21:
                    if (this.fanStates[r[2]] == 0)
                    {
                        return StatusSensorAbsent;
                    }

                    PutUInt16(a, 2, (int)Math.Round(this.Speed(fan, now)));
                    return StatusOk;
                case 0x22:
                    a[2] = (byte)Math.Round(this.Target(fan, now) * 100 / MaxRpm);
                    return StatusOk;
                case 0x23:
                    if (r[3] > 100)
                    {
                        return StatusInvalidArgument;
                    }

                    this.Speed(fan, now);
                    fan.Mode = FanMode.Power;
                    fan.Power = r[3];
                    return StatusOk;
                case 0x24:
                    this.Speed(fan, now);
                    fan.Mode = FanMode.Speed;
                    fan.TargetRpm = GetUInt16(r, 3);
                    return StatusOk;
                case 0x25:
                    this.Speed(fan, now);
                    fan.Mode = FanMode.Curve;
                    fan.CurveTempIndex = r[3];
                    fan.CurveTemps = Enumerable.Range(0, 6).Select(i => GetUInt16(r, 4 + (2 * i)) / 100.0).ToArray();
                    fan.CurveRpms = Enumerable.Range(0, 6).Select(i => (double)GetUInt16(r, 16 + (2 * i))).ToArray();
                    return StatusOk;
                default:
                    fan.ExternalTemperature = GetUInt16(r, 3) / 100.0;
                    return StatusOk;
            }
        }

        private byte AnswerLed(byte[] r, byte[] a)
        {
            if (r[1] == 0x33 && r[2] == 0xFF)
            {
                foreach (var each in this.strips)
                {
                    each.Trigger();
                }

                return StatusOk;
            }

            if (r[2] >= StripCount)
            {
                return StatusInvalidPortIndex;
            }

            var strip = this.strips[r[2]];
            switch (r[1])
            {
                case 0x31:
                    strip.SetColor(r[3], 0, r[4]);
                    strip.SetColor(r[3], 1, r[5]);
                    strip.SetColor(r[3], 2, r[6]);
                    return StatusOk;
                case 0x32:
                    // start, length, colour component (0 red, 1 green, 2 blue), then one byte per LED.
                    for (var i = 0; i < r[4]; i++)
                    {
                        strip.SetColor(r[3] + i, r[5], r[6 + i]);
                    }

                    return StatusOk;
                case 0x33:
                    strip.Trigger();
                    return StatusOk;
                case 0x34:
                    strip.Pending.Clear();
                    return StatusOk;
                case 0x35:
                    strip.Groups.Add(r.Skip(3).Take(23).ToArray());
                    a[2] = (byte)(strip.Groups.Count - 1);
                    return StatusOk;
                case 0x36:
                    strip.ExternalTemperatures[r[3]] = GetUInt16(r, 4) / 100.0;
                    return StatusOk;
                case 0x37:
                    strip.Groups.Clear();
                    return StatusOk;
                case 0x38:
                    strip.Mode = r[3];
                    return StatusOk;
                case 0x39:
                    strip.Brightness = r[3];
                    return StatusOk;
                case 0x3A:
                    strip.LedCount = r[3];
                    return StatusOk;
                case 0x3B:
                    strip.PortType = r[3];
                    return StatusOk;
                case 0x3C:
                    // Autodetection finds the LEDs that have been given a colour, or one fan's worth.
                    strip.DetectedCount = (byte)Math.Max(strip.Pending.Count, 8);
                    return StatusOk;
                default:
                    a[2] = strip.DetectedCount;
                    return StatusOk;
            }
        }

        /// <summary>
        /// Start: [0x01][image length]; Block: [0x02][offset][length][data]; Finish: [0x03][sum of the image
        /// bytes]; numbers are 4 bytes big-endian. A block must follow the one before it.
        /// </summary>
        private byte AnswerBootloader(byte[] r, byte[] a)
        {
            switch (r[1])
            {
                case 0x01:
                    this.imageLength = (int)GetUInt32(r, 2);
                    this.image = new List<byte>(this.imageLength);
                    return StatusOk;
                case 0x02:
                    if (this.image == null || GetUInt32(r, 2) != this.image.Count || this.image.Count + r[6] > this.imageLength)
                    {
                        return StatusInvalidArgument;
                    }

                    this.image.AddRange(r.Skip(7).Take(r[6]));
                    return StatusOk;
                case 0x03:
                    if (this.image == null || this.image.Count != this.imageLength ||
                        GetUInt32(r, 2) != (uint)this.image.Sum(b => (long)b))
                    {
                        return StatusInvalidArgument;
                    }

                    this.firmwareVersion = this.image.Take(3).Concat(new byte[3]).Take(3).ToArray();
                    this.image = null;
                    this.inBootloader = false;
                    return StatusOk;
                default:
                    return StatusInvalidCommand;
            }
        }

        private double Temperature(int index, double now)
        {
            // Temperatures drift slowly around their base.
            return this.baseTemps[index] + (1.5 * Math.Sin((now / 20.0) + index)) + (0.3 * Math.Sin(now * 3.1));
        }

        private double Target(Fan fan, double now)
        {
            switch (fan.Mode)
            {
                case FanMode.Speed:
                    return Math.Min(fan.TargetRpm, MaxRpm);
                case FanMode.Curve:
                    var temp = fan.CurveTempIndex < TempCount ? this.Temperature(fan.CurveTempIndex, now) : fan.ExternalTemperature;
                    return Interpolate(fan.CurveTemps, fan.CurveRpms, temp);
                default:
                    return fan.Power * MaxRpm / 100.0;
            }
        }

        /// <summary>
        /// The fan's speed moves towards its target with a time constant, as a real fan spins up and down.
        /// </summary>
        private double Speed(Fan fan, double now)
        {
            var target = this.Target(fan, now);
            var elapsed = now - fan.LastUpdate;
            fan.Rpm += (target - fan.Rpm) * (1 - Math.Exp(-elapsed / FanTimeConstantSeconds));
            fan.LastUpdate = now;
            return fan.Rpm;
        }

        private static double Interpolate(double[] xs, double[] ys, double x)
        {
            if (x <= xs[0])
            {
                return ys[0];
            }

            for (var i = 1; i < xs.Length; i++)
            {
                if (x <= xs[i])
                {
                    return ys[i - 1] + ((ys[i] - ys[i - 1]) * (x - xs[i - 1]) / (xs[i] - xs[i - 1]));
                }
            }

            return ys[ys.Length - 1];
        }

        private static int ParsePid(string pid)
        {
            return int.Parse(pid, NumberStyles.AllowHexSpecifier);
        }

        private static int GetUInt16(byte[] r, int index)
        {
            return (r[index] << 8) | r[index + 1];
        }

        private static uint GetUInt32(byte[] r, int index)
        {
            return (uint)((r[index] << 24) | (r[index + 1] << 16) | (r[index + 2] << 8) | r[index + 3]);
        }

        private static void PutUInt16(byte[] a, int index, int value)
        {
            a[index] = (byte)(value >> 8);
            a[index + 1] = (byte)value;
        }

        private static void PutUInt32(byte[] a, int index, uint value)
        {
            PutUInt16(a, index, (int)(value >> 16));
            PutUInt16(a, index + 2, (int)(value & 0xffff));
        }

        private enum FanMode
        {
            Power,
            Speed,
            Curve,
        }

        private class Fan
        {
            public FanMode Mode = FanMode.Power;
            public byte Power = 40;
            public int TargetRpm;
            public int CurveTempIndex;
            public double[] CurveTemps;
            public double[] CurveRpms;
            public double ExternalTemperature = 30;
            public double Rpm = 800;
            public double LastUpdate;
            public byte DetectionType;
        }

        private class Strip
        {
            public readonly List<byte[]> Groups = new List<byte[]>();
            public readonly Dictionary<int, byte[]> Pending = new Dictionary<int, byte[]>();
            public readonly Dictionary<int, byte[]> Shown = new Dictionary<int, byte[]>();
            public readonly Dictionary<int, double> ExternalTemperatures = new Dictionary<int, double>();
            public byte Mode;
            public byte Brightness = 100;
            public byte LedCount;
            public byte PortType;
            public byte DetectedCount;

            public void SetColor(int led, int component, byte value)
            {
                if (!this.Pending.ContainsKey(led))
                {
                    this.Pending[led] = new byte[3];
                }

                this.Pending[led][component % 3] = value;
            }

            public void Trigger()
            {
                this.Shown.Clear();
                foreach (var pair in this.Pending)
                {
                    this.Shown[pair.Key] = (byte[])pair.Value.Clone();
                }
            }
        }
    }
}
