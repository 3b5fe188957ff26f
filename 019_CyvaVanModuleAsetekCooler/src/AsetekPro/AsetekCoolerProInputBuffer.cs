using System;
using System.Linq;
using CyvaVan.Common.Shared.Settings;

namespace CyvaVan.Module.AsetekCooler.AsetekPro
{
    /// <summary>
    /// Represents an AsetekCooler Pro input buffer (received from the device).
    /// </summary>
    public class AsetekCoolerProInputBuffer : IAsetekCoolerProBuffer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AsetekCoolerProInputBuffer" /> class.
        /// </summary>
        /// <param name="data">The buffer content.</param>
        public AsetekCoolerProInputBuffer(byte[] data)
        {
            // A null array becomes an empty one, so Data is never null; reading Command or any
            // value from an empty buffer still throws IndexOutOfRangeException.
            Data = data ?? new byte[0];
        }

        /// <summary>
        /// Gets the buffer content.
        /// </summary>
        public byte[] Data { get; private set; }

        /// <summary>
        /// Gets the command of the buffer.
        /// Command represents the first byte in the buffer.
        /// </summary>
        public AsetekCoolerProCommand Command { get { return (AsetekCoolerProCommand)Data[0]; } }

        /// <summary>
        /// Gets the LUID of the buffer.
        /// LUID represents the bytes number 1 and 2 in the buffer.
        /// </summary>
        public UInt16 Luid { get { return GetUInt16(1); } }

        /// <summary>
        /// Returns the buffer content as a byte (start from 3'rd byte).
        /// </summary>
        /// <param name="i">The starting byte number.</param>
        /// <returns>The data of the buffer.</returns>
        public byte GetByte(int i = 3)
        {
            return Data[i];
        }

        /// <summary>
        /// Returns the buffer content as a signed byte (start from 3'rd byte).
        /// </summary>
        /// <param name="i">The starting byte number.</param>
        /// <returns>The data of the buffer.</returns>
        public sbyte GetSByte(int i = 3)
        {
            return (sbyte)Data[i];
        }

        /// <summary>
        /// Returns the buffer content as a bool value (start from 3'rd byte).
        /// </summary>
        /// <param name="i">The starting byte number.</param>
        /// <returns>The data of the buffer.</returns>
        public bool GetBoolean(int i = 3)
        {
            return Data[i] != 0;
        }

        /// <summary>
        /// Returns the buffer content as a 16 bit value (start from 3'rd byte).
        /// </summary>
        /// <param name="i">The starting byte number.</param>
        /// <returns>The data of the buffer.</returns>
        public Int16 GetInt16(int i = 3)
        {
            // The device sends multi-byte values most significant byte first, so on a
            // little-endian host the bytes are reversed before conversion; for example 0x01 0x2C
            // gives 300.
            if (BitConverter.IsLittleEndian)
            {
                // Take(2) can yield fewer bytes near the end of Data, and then ToInt16 throws
                // ArgumentException on the short array.
                return BitConverter.ToInt16(Data.Skip(i).Take(2).Reverse().ToArray(), 0);
            }
            return BitConverter.ToInt16(Data, i);
        }

        /// <summary>
        /// Returns the buffer content as an unsigned 16 bit value (start from 3'rd byte).
        /// </summary>
        /// <param name="i">The starting byte number.</param>
        /// <returns>The data of the buffer.</returns>
        public UInt16 GetUInt16(int i = 3)
        {
            // Same big-endian decoding as GetInt16; the LUID at bytes 1 and 2 is read through this
            // method.
            if (BitConverter.IsLittleEndian)
            {
                return BitConverter.ToUInt16(Data.Skip(i).Take(2).Reverse().ToArray(), 0);
            }
            return BitConverter.ToUInt16(Data, i);
        }

        /// <summary>
        /// Returns the buffer content as a 32 bit value (start from 3'rd byte).
        /// </summary>
        /// <param name="i">The starting byte number.</param>
        /// <returns>The data of the buffer.</returns>
        public int GetInt32(int i = 3)
        {
            // Four bytes, most significant first: 0x00 0x00 0x01 0x00 gives 256.
            if (BitConverter.IsLittleEndian)
            {
                return BitConverter.ToInt32(Data.Skip(i).Take(4).Reverse().ToArray(), 0);
            }
            return BitConverter.ToInt32(Data, i);
        }

        /// <summary>
        /// Returns the buffer content as an unsigned 32 bit value (start from 3'rd byte).
        /// </summary>
        /// <param name="i">The starting byte number.</param>
        /// <returns>The data of the buffer.</returns>
        public UInt32 GetUInt32(int i = 3)
        {
            if (BitConverter.IsLittleEndian)
            {
                return BitConverter.ToUInt32(Data.Skip(i).Take(4).Reverse().ToArray(), 0);
            }
            return BitConverter.ToUInt32(Data, i);
        }

        /// <summary>
        /// Returns the buffer content as a 32 bit floating point value (start from 3'rd byte).
        /// </summary>
        /// <param name="i">The starting byte number.</param>
        /// <returns>The data of the buffer.</returns>
        public float GetSingle(int i = 3)
        {
            // A value is encoded as a signed whole part followed by one byte holding a single
            // decimal digit, so only one decimal place is kept.
            float v = GetSByte(i);
            byte v2 = GetByte(i + 1);
            // Only a digit from 0 to 9 is a valid tenths value; anything else cannot come from the
            // encoder and is rejected.
            if (v2 > 9)
            {
                throw new OverflowException(string.Format("The fractional part has incorrect value: 0x{0:X2}", v2));
            }
            // The tenths take the sign of the whole part: bytes 0xFD 0x05 give -3 - 0.5 = -3.5 and
            // 0x19 0x05 give 25.5. A whole part of 0 is taken as positive, so -0.5 cannot be
            // represented.
            v += v2 * (v < 0 ? -0.1f : 0.1f);
            return v;
        }

        /// <summary>
        /// Returns the buffer content as a RGB color value (start from 3'rd byte).
        /// </summary>
        /// <param name="i">The starting byte number.</param>
        /// <returns>The data of the buffer.</returns>
        public RgbColor GetRGB(int i = 3)
        {
            // Three consecutive bytes are handed to RgbColor; fewer are passed when the buffer
            // ends early.
            return new RgbColor(Data.Skip(i).Take(3).ToArray());
        }
    }
}
