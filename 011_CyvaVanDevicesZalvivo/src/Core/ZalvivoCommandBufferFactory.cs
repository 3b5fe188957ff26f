using System.Linq;

namespace CyvaVan.Devices.Zalvivo.Core
{
    /// <summary>
    /// Builds the unencoded dongle requests. Every request starts with its action code; SMB
    /// commands then carry the PMBus register, the direction (0 read, 1 write), the length and,
    /// for writes, the data.
    /// </summary>
    internal static class ZalvivoCommandBufferFactory
    {
        private const byte SmbRead = 0;

        private const byte SmbWrite = 1;

        /// <summary>
        /// SMBus clock setting sent once on open: 100 kHz.
        /// </summary>
        private const byte SmbClockSetting = 100;

        public static byte[] CreateWriteSMBCommandForReadBuffer(ZalvivoCommandCode command, int length)
        {
            return new[] { (byte)ZalvivoActionCode.WRITE_SMB_COMMAND, (byte)command, SmbRead, (byte)length };
        }

        public static byte[] CreateWriteSMBCommandForWriteBuffer(ZalvivoCommandCode command, byte[] data)
        {
            return new[] { (byte)ZalvivoActionCode.WRITE_SMB_COMMAND, (byte)command, SmbWrite, (byte)data.Length }.Concat(data).ToArray();
        }

        public static byte[] CreateReadSMBCommandBuffer()
        {
            return new[] { (byte)ZalvivoActionCode.READ_SMB_COMMAND };
        }

        public static byte[] CreateReadMemoryBuffer(int length)
        {
            return new[] { (byte)ZalvivoActionCode.READ_MEMORY, (byte)length };
        }

        public static byte[] CreateReadVersionBuffer()
        {
            return new[] { (byte)ZalvivoActionCode.READ_VERSION };
        }

        public static byte[] CreateWriteSMBSettingsBuffer()
        {
            return new[] { (byte)ZalvivoActionCode.WRITE_SMB_SETTINGS, SmbClockSetting };
        }

        /// <summary>
        /// What the supply answers for the 12 V over-current limit while that rail has no limit.
        /// </summary>
        public static byte[] CreateWriteOutput12VOverCurrentLimitFaultBuffer()
        {
            return new byte[] { 0xFF, 0xFF };
        }
    }
}
