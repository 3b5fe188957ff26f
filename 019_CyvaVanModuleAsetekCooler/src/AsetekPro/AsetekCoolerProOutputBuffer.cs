using System;
using System.Collections.Generic;
using System.Linq;

namespace CyvaVan.Module.AsetekCooler.AsetekPro
{
    /// <summary>
    /// Represents a AsetekCooler Pro output buffer (to send to the device)
    /// </summary>
    public class AsetekCoolerProOutputBuffer : IAsetekCoolerProBuffer
    {
        /// <summary>
        /// The data buffer
        /// </summary>
        private readonly List<byte> data = new List<byte>();

        /// <summary>
        /// Initializes a new instance of the <see cref="AsetekCoolerProOutputBuffer" /> class with command parameter.
        /// </summary>
        /// <param name="command">The command.</param>
        public AsetekCoolerProOutputBuffer(AsetekCoolerProCommand command)
        {
            Command = command;
            data.Add((byte)command);
        }

        /// <summary>
        /// Gets the device command.
        /// </summary>
        /// <value>
        /// The buffer command.
        /// </value>
        public AsetekCoolerProCommand Command { get; private set; }

        /// <summary>
        /// Gets the buffer content.
        /// </summary>
        /// <value>
        /// The buffer content.
        /// </value>
        public byte[] Data
        {
            get { return data.ToArray(); }
        }

        /// <summary>
        /// Adds enum value to the buffer content.
        /// </summary>
        /// <param name="value">The enum value.</param>
        public void Add(Enum value)
        {
            // The enum is written with its underlying integer width, so a byte-based enum adds one
            // byte and an int-based one adds four big-endian bytes.
            switch (value.GetTypeCode())
            {
                // Enums backed by 64-bit types add nothing at all, so the packet silently loses
                // that field.
                default:
                    return;
                case TypeCode.Byte:
                    Add(Convert.ToByte(value));
                    break;
                case TypeCode.Int16:
                    Add(Convert.ToInt16(value));
                    break;
                case TypeCode.Int32:
                    Add(Convert.ToInt32(value));
                    break;
                case TypeCode.SByte:
                    Add(Convert.ToSByte(value));
                    break;
                case TypeCode.UInt16:
                    Add(Convert.ToUInt16(value));
                    break;
                case TypeCode.UInt32:
                    Add(Convert.ToUInt32(value));
                    break;
            }
        }

        /// <summary>
        /// Adds an unsigned byte value to the buffer content.
        /// </summary>
        /// <param name="value">The unsigned byte value.</param>
        public void Add(byte value)
        {
            data.Add(value);
        }

        /// <summary>
        /// Adds the signed byte value to the buffer content.
        /// </summary>
        /// <param name="value">The signed byte value.</param>
        public void Add(sbyte value)
        {
            // The cast keeps the two's complement bit pattern, so -1 is sent as 0xFF.
            data.Add((byte)value);
        }

        /// <summary>
        /// Adds the boolean value to the buffer content.
        /// </summary>
        /// <param name="value">The boolean value.</param>
        public void Add(bool value)
        {
            data.Add(value ? (byte)1 : (byte)0);
        }

        /// <summary>
        /// Adds the 16-bit value to the buffer content.
        /// </summary>
        /// <param name="value">The 16-bit value.</param>
        public void Add(Int16 value)
        {
            // BitConverter uses host byte order; AddValue turns it into the big-endian order the
            // input buffer decodes.
            AddValue(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Adds the unsigned 16-bit value to the buffer content.
        /// </summary>
        /// <param name="value">The unsigned 16-bit value.</param>
        public void Add(UInt16 value)
        {
            AddValue(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Adds the 32-bit value to the buffer content.
        /// </summary>
        /// <param name="value">The 32-bit value.</param>
        public void Add(Int32 value)
        {
            AddValue(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Adds the unsigned 32-bit value to the buffer content.
        /// </summary>
        /// <param name="value">The unsigned 32-bit value.</param>
        public void Add(UInt32 value)
        {
            AddValue(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Adds the float value to the buffer content.
        /// </summary>
        /// <param name="value">The float value to add.</param>
        public void Add(float value)
        {
            // Floats use the same whole-plus-tenths encoding as doubles.
            Add((double)value);
        }

        /// <summary>
        /// Adds the double value to the buffer content.
        /// </summary>
        /// <param name="value">The double value to add.</param>
        public void Add(double value)
        {
            // Inverse of AsetekCoolerProInputBuffer.GetSingle: the truncated whole part as a
            // signed byte, then the tenths digit. For 25.46 that gives 0x19 then round(0.46 × 10)
            // = 5; for -3.5 it gives 0xFD then 5. The whole part must lie between -128 and 127 to
            // fit in the byte.
            // Math.Abs keeps the digit positive, because the reader takes the sign from the whole
            // part.
            double tenths = Math.Round(Math.Abs(value - Math.Truncate(value)) * 10);
            if (tenths >= 10)
            {
                value += Math.Sign(value);
                tenths = 0;
            }
            Add((sbyte)value);
            Add((byte)tenths);
        }

        /// <summary>
        /// Adds the byte array value to the buffer content.
        /// </summary>
        /// <param name="value">The byte array value to add to the buffer content.</param>
        public void Add(byte[] value)
        {
            // Raw bytes are appended exactly as given, with no byte-order change.
            data.AddRange(value);
        }

        /// <summary>
        /// Adds the bytes value to the buffer content using correct endianities.
        /// </summary>
        /// <param name="value">The bytes value to add.</param>
        private void AddValue(byte[] value)
        {
            // The array from BitConverter is reversed in place; this is only safe because it is a
            // fresh array owned by this call.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(value);
            }
            data.AddRange(value);
        }
    }
}
