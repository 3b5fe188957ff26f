namespace CyvaVan.Service.CpuIdRemote.Sdk.NativeWrapper.Defaults
{
    /// <summary>
    /// Class codes of the CPUID SDK. A value is undefined when it holds the SDK's "undefined"
    /// marker, -1 (all bits set for the unsigned types), which CpuIdRemoteService also answers
    /// while the SDK is not loaded.
    /// </summary>
    public class NativeSdkDefaults : ISdkDefaults
    {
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

        public bool IsDefined(float value) { return value != UndefinedValue; }

        public bool IsDefined(double value) { return value != UndefinedValue; }

        public bool IsDefined(int value) { return value != UndefinedValue; }

        public bool IsDefined(uint value) { return value != unchecked((uint)UndefinedValue); }

        public bool IsDefined(short value) { return value != UndefinedValue; }

        public bool IsDefined(ushort value) { return value != unchecked((ushort)UndefinedValue); }

        public bool IsDefined(sbyte value) { return value != UndefinedValue; }

        public bool IsDefined(byte value) { return value != unchecked((byte)UndefinedValue); }
    }
}
