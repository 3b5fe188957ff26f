/*
 * Every property returns a fixed constant. The sensor class codes are multiples of 0x1000, and
 * each device class code is a single bit. IsDefined has one overload per numeric type, so a value
 * is compared with the sentinel in its own type.
 */
namespace CyvaVan.Module.Common.CpuIdRemote.Defaults {
    /// <summary>
    /// The CPUID SDK's sensor and device class codes, as the helper process passes them on, and
    /// its "no value" sentinel (-1).
    /// </summary>
    public class CpuIdDefaults : ICpuIdDefaults {
        /// <summary>
        /// An int, so each IsDefined overload converts it to the argument's type before comparing.
        /// </summary>
        public const int UndefinedValue = -1;

        public int SensorClassVoltage { get { return 0x1000; } }

        public int SensorClassTemperature { get { return 0x2000; } }

        public int SensorClassFan { get { return 0x3000; } }

        public int SensorClassFanPwm { get { return 0x6000; } }

        public int SensorClassLevel { get { return 0xC000; } }

        public int SensorClassUtilization { get { return 0xE000; } }

        public uint ClassDeviceProcessor { get { return 0x4; } }

        public uint ClassDeviceDrive { get { return 0x10; } }

        public uint ClassDeviceDisplayAdapter { get { return 0x20; } }

        public uint ClassDeviceBattery { get { return 0x80; } }

        public uint ClassDeviceMainboard { get { return 0x400; } }

        public uint ClassDeviceMemoryModule { get { return 0x800; } }

        /// <summary>
        /// Exact comparison: -1.0 counts as undefined, while -0.999 counts as defined.
        /// </summary>
        public bool IsDefined(float value) { return value != UndefinedValue; }

        public bool IsDefined(double value) { return value != UndefinedValue; }

        public bool IsDefined(int value) { return value != UndefinedValue; }

        /// <summary>
        /// unchecked makes the constant cast of -1 compile; it gives 0xFFFFFFFF, so the largest
        /// uint reads as undefined. The ushort and byte overloads do the same with 0xFFFF and 0xFF.
        /// </summary>
        public bool IsDefined(uint value) { return value != unchecked((uint)UndefinedValue); }

        public bool IsDefined(short value) { return value != UndefinedValue; }

        public bool IsDefined(ushort value) { return value != unchecked((ushort)UndefinedValue); }

        public bool IsDefined(sbyte value) { return value != UndefinedValue; }

        public bool IsDefined(byte value) { return value != unchecked((byte)UndefinedValue); }
    }
}
