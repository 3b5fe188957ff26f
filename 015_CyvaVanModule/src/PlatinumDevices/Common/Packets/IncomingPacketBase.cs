/*
 * Reads fields out of a device response buffer through a single cursor, pos, which every typed
 * getter advances and CursorTo moves to absolute offsets. Verify must run before parsing, because
 * it checks the buffer length and the CRC8 byte stored just after the payload. VerifySilent
 * performs the same checks as a static boolean test, without throwing and without a packet object.
 */
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Exceptions;
using CyvaVan.Module.PlatinumDevices.Common.Utils;
using CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves;
using System;

namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
	internal class IncomingPacketBase
	{
		protected CommandCode code;

		protected byte[] data;

		/// <summary>
		/// Payload length used for the checksum. The constructor sets it from
		/// Constants.XMCPayloadLenght, so the received CRC byte is expected at that index.
		/// </summary>
		protected byte packetLenght;

		protected int pos;

		public IncomingPacketBase(CommandCode code, byte[] data)
		{
			this.code = code;
			this.data = data;
			packetLenght = Constants.XMCPayloadLenght;
			pos = 0;
		}

		public static bool VerifySilent(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return false;
			}
			if (data.Length <= Constants.XMCPayloadLenght)
			{
				return false;
			}
			byte receivedCrc = data[Constants.XMCPayloadLenght];
			// Byte 0 is left out of the checksum, which starts at index 1.
			byte computedCrc = Crc8Ccitt.Checksum(data, 1, Constants.XMCPayloadLenght - 1);
			if (receivedCrc != computedCrc)
			{
				return false;
			}
			return true;
		}

		public IncomingPacketBase Verify()
		{
			if (data == null || data.Length == 0)
			{
				throw new PlatinumDeviceException($"The response to the command 0x{(byte)code:X2} contains an empty buffer.");
			}
			if (data.Length <= Constants.XMCPayloadLenght)
			{
				throw new PlatinumDeviceException($"The response to the command 0x{(byte)code:X2} has wrong package length {data.Length}.");
			}
			if (packetLenght < Constants.XMCPayloadLenght)
			{
				throw new PlatinumDeviceException($"The response to the command 0x{(byte)code:X2} has wrong payload length {packetLenght}.");
			}
			byte receivedCrc = data[packetLenght];
			byte computedCrc = Crc8Ccitt.Checksum(data, 1, packetLenght - 1);
			if (receivedCrc != computedCrc)
			{
				// A separate exception type lets callers tell a corrupted response apart from an
				// empty or short one.
				throw new PlatinumDeviceChecksumException($"The response to the command 0x{(byte)code:X2} contains wrong CRC8 checksum 0x{receivedCrc:X2} <> 0x{computedCrc:X2}.");
			}
			return this;
		}

		private void VerifyEmptyBuffer()
		{
			if (data == null)
			{
				throw new PlatinumDeviceException($"The response to the command 0x{(byte)code:X2} contains an empty buffer.");
			}
		}

		public IncomingPacketBase SkipValue<T>()
		{
			GetValue<T>();
			return this;
		}

		/// <summary>
		/// Reads T at the cursor and advances the cursor by the size of T, with BitConverter using
		/// the machine's byte order. Types other than the listed ones return default(T) without
		/// moving the cursor.
		/// </summary>
		public T GetValue<T>()
		{
			VerifyEmptyBuffer();
			object value;
			try
			{
				switch (Type.GetTypeCode(typeof(T)))
				{
				case TypeCode.Byte:
					value = data[pos++];
					break;
				case TypeCode.Int16:
					value = BitConverter.ToInt16(data, pos);
					pos += 2;
					break;
				case TypeCode.UInt16:
					value = BitConverter.ToUInt16(data, pos);
					pos += 2;
					break;
				case TypeCode.Int32:
					value = BitConverter.ToInt32(data, pos);
					pos += 4;
					break;
				case TypeCode.UInt32:
					value = BitConverter.ToUInt32(data, pos);
					pos += 4;
					break;
				case TypeCode.Boolean:
					value = data[pos++] != 0;
					break;
				default:
					value = default(T);
					break;
				}
			}
			catch (IndexOutOfRangeException)
			{
				throw new PlatinumDeviceException($"The response to the command 0x{(byte)code:X2} contains a shorter buffer than expected");
			}
			return (T)Convert.ChangeType(value, typeof(T));
		}

		public float GetTemperature()
		{
			short value = BitConverter.ToInt16(data, pos);
			pos += 2;
			// Converts a raw value in 1/256 units to one decimal place: raw 6400 gives 6400 / 25.6
			// + 0.5 = 250.5, which truncates to 250 and is returned as 25.0.
			int value2 = (int)(value / 25.6 + 0.5);
			return (float)value2 / 10f;
		}

		public float GetPositiveOrZeroTemperature()
		{
			float temperature = GetTemperature();
			// Negative readings are clamped to zero.
			if (!(temperature >= 0f))
			{
				return 0f;
			}
			return temperature;
		}

		public byte GetPWM()
		{
			return (byte)((data[pos++] * 100 + 127) / 255);
		}

		private int GetFromTwosCompliment(byte value)
		{
			if (value < 128)
			{
				return value;
			}
			// Values from 128 up are negative: 255 becomes -(byte)~254 = -1, and 128 becomes -128.
			return -(byte)(~(value - 1));
		}

		/// <summary>
		/// The index is a byte, so the cursor can only be placed at offsets 0 to 255.
		/// </summary>
		public void CursorTo(byte index)
		{
			pos = index;
		}
	}
}
