namespace CyvaVan.Common
{
    /// <summary>
    /// A 16-bit value split into the two bytes a device report carries.
    /// </summary>
    public struct CLinkUint16
    {
        private readonly ushort value;

        public CLinkUint16(ushort value)
        {
            this.value = value;
        }

        /// <summary>
        /// Only the low 16 bits are kept.
        /// </summary>
        public CLinkUint16(int value)
            : this((ushort)(value & 0xffff))
        {
        }

        public CLinkUint16(byte lowByte, byte highByte)
            : this((ushort)((highByte << 8) | lowByte))
        {
        }

        public byte HighByte
        {
            get { return (byte)(this.value >> 8); }
        }

        public byte LowByte
        {
            get { return (byte)(this.value & 0xff); }
        }

        public ushort ToUInt16()
        {
            return this.value;
        }
    }
}
