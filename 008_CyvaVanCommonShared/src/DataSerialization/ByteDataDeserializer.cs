/*
 * Extension methods that turn byte arrays back into values, mirroring the layouts
 * ByteDataSerializer writes. Numbers and bool use BitConverter's machine byte order, strings use
 * UTF-8, enums use a 4-byte int code, and structs use a marshalled copy. Fixed-size readers start
 * at offset 0 and ignore trailing bytes. That is why ConvertNameFromBytes can read a name appended
 * after the value.
 */
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.Shared.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace CyvaVan.Common.Shared.DataSerialization
{
    public static class ByteDataDeserializer
    {
        public static int ConvertIntFromBytes(this byte[] data)
        {
            return BitConverter.ToInt32(data, 0);
        }

        public static uint ConvertUIntFromBytes(this byte[] data)
        {
            return BitConverter.ToUInt32(data, 0);
        }

        public static long ConvertLongFromBytes(this byte[] data)
        {
            return BitConverter.ToInt64(data, 0);
        }

        public static UInt16 ConvertUInt16FromBytes(this byte[] data)
        {
            return BitConverter.ToUInt16(data, 0);
        }
        
        public static byte ConvertByteFromBytes(this byte[] data)
        {
            return data[0];
        }

        public static double ConvertDoubleFromBytes(this byte[] data)
        {
            return BitConverter.ToDouble(data, 0);
        }
         
        public static byte ConvertSingleByteFromBytes(this byte[] data)
        {
            return data[0];
        }

        public static bool ConvertBooleanFromBytes(this byte[] data)
        {
            return BitConverter.ToBoolean(data, 0);
        }

        public static string ConvertStringFromBytes(this byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }

        public static float ConvertFloatFromBytes(this byte[] data)
        {
            return BitConverter.ToSingle(data, 0);
        }

        /// <summary>
        /// Reads the name that ConvertWithName appended after the value. This assumes the value
        /// took exactly the marshalled size of T, or one byte for bool.
        /// </summary>
        public static string ConvertNameFromBytes<T>(this byte[] data)
        {
            // BitConverter writes a bool as one byte, but Marshal.SizeOf reports the marshalled
            // bool as 4, so bool is handled separately. For an int value, 4 bytes are skipped and
            // the rest is decoded as UTF-8.
            var size = typeof(T) == typeof(bool) ? sizeof(bool) : Marshal.SizeOf(typeof(T));
            var stringData = data.Skip(size);
            return ConvertStringFromBytes(stringData.ToArray());
        }

        public static T ConvertEnumFromBytes<T>(this byte[] data)
            where T : struct, IConvertible
        {
            var intCode = ConvertIntFromBytes(data);
            var result = EnumsUtil.ConverToEnum<T>(intCode);
            return result;
        }

        public static ProDeviceFanSpeedTempPresetData ConvertFanSpeedTempPresetDataFromBytes(this byte[] data)
        {
            var intValues = new List<int>();
            // Reads consecutive 4-byte ints from the start. If the length is not a multiple of 4,
            // the last BitConverter read throws.
            for (int i = 0; i < data.Length; i += 4)
            {
                intValues.Add(BitConverter.ToInt32(data, i));
            }
            // Ints 1 to 6 become the first constructor array and ints 7 to 12 the second, so 48
            // bytes give two arrays of six. Shorter input gives shorter arrays, and ints past the
            // twelfth are dropped.
            var count = 6;
            return new ProDeviceFanSpeedTempPresetData(intValues.Take(count).ToArray(), intValues.Skip(count).Take(count).ToArray());
        }

        public static T ConvertStructFromBytes<T>(this byte[] data)
            where T : struct
        {
            // Only Marshal.SizeOf(T) bytes are copied into unmanaged memory before PtrToStructure
            // reads them. If data is shorter than that, Marshal.Copy throws.
            int size = Marshal.SizeOf(typeof(T));
            IntPtr hgLobal = Marshal.AllocHGlobal(size);
            Marshal.Copy(data, 0, hgLobal, size);
            T result = (T)Marshal.PtrToStructure(hgLobal, typeof(T));
            Marshal.FreeHGlobal(hgLobal);
            return result;
        }
    }
}
