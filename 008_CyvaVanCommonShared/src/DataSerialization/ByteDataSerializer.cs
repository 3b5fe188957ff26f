/*
 * Turns values into byte arrays by dispatching on the static type T. Primitives use BitConverter
 * in machine byte order, strings use UTF-8, enums use their code from EnumsUtil, and fan preset
 * data writes its temperature values and then its fan points. ConvertWithName appends a UTF-8 name
 * right after the value, which ByteDataDeserializer.ConvertNameFromBytes reads back by skipping
 * the value's size. Any other type throws NotSupportedException.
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
    public static class ByteDataSerializer
    {
        /// <summary>
        /// Example: ConvertWithName(5, "Fan") gives the 4 bytes of 5 followed by the 3 UTF-8 bytes
        /// of Fan, 7 in all. A null or empty name adds no bytes.
        /// </summary>
        public static byte[] ConvertWithName<T>(T value, string name)
        {
            var valueData = ConvertToBytes(value);
            var nameData = ConvertToBytes(name);
            return valueData.Concat(nameData).ToArray();
        }

        public static byte[] ConvertToBytes<T>(this T value)
        {
            var val = (object)value;
            var type = typeof(T);
            // GetTypeCode on an enum type reports its underlying type. So an int-based enum takes
            // the Int32 case (4 bytes) and a byte-based one takes the Byte case (1 byte). Only
            // enums with other underlying types reach the Enum branch in default. For T = object,
            // every value falls to default.
            var typeCode = Type.GetTypeCode(type);
            switch (typeCode)
            {
                case TypeCode.Boolean:
                    return ConvertToBytes((bool)val);
                case TypeCode.Byte:
                    return ConvertToBytes((byte)val);
                case TypeCode.Double:
                    return ConvertToBytes((double)val);
                case TypeCode.Int16:
                    return ConvertToBytes((short)val);
                case TypeCode.Int32:
                    return ConvertToBytes((int)val);
                case TypeCode.Int64:
                    return ConvertToBytes((long)val);
                case TypeCode.Single:
                    return ConvertToBytes((float)val);
                case TypeCode.String:
                    return ConvertToBytes(value as string);
                case TypeCode.UInt16:
                    return ConvertToBytes((ushort)val);
                default:
                    if (value is Enum)
                    {
                        return ConvertToBytes((Enum)val);
                    }

                    if (value is ProDeviceFanSpeedTempPresetData)
                    {
                        return ConvertToBytes((ProDeviceFanSpeedTempPresetData)val);
                    }

                    throw new NotSupportedException();
            }
        }

        public static byte[] ConvertStructToBytes<T>(this T value)
            where T : struct
        {
            // Marshal.SizeOf measures the unmanaged layout of the struct, which is the same size
            // ConvertStructFromBytes expects to read back.
            var size = Marshal.SizeOf(value);
            var data = new byte[size];
            IntPtr hglobal = Marshal.AllocHGlobal(size);
            // Passing false skips DestroyStructure, since the fresh block holds no earlier structure.
            Marshal.StructureToPtr(value, hglobal, false);
            Marshal.Copy(hglobal, data, 0, size);
            Marshal.FreeHGlobal(hglobal);
            return data;
        }

        private static byte[] ConvertToBytes(short value)
        {
            return BitConverter.GetBytes(value);
        }

        private static byte[] ConvertToBytes(int value)
        {
            return BitConverter.GetBytes(value);
        }

        private static byte[] ConvertToBytes(long value)
        {
            return BitConverter.GetBytes(value);
        }

        private static byte[] ConvertToBytes(ushort value)
        {
            return BitConverter.GetBytes(value);
        }

        private static byte[] ConvertToBytes(double value)
        {
            return BitConverter.GetBytes(value);
        }

        private static byte[] ConvertToBytes(bool value)
        {
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// Writes the code from EnumsUtil.GetIntCode rather than the enum itself, which is the form
        /// ConvertEnumFromBytes maps back to a value.
        /// </summary>
        private static byte[] ConvertToBytes(Enum value)
        {
            var intCode = EnumsUtil.GetIntCode(value);
            return BitConverter.GetBytes(intCode);
        }

        private static byte[] ConvertToBytes(string value)
        {
            // Null and empty strings both give an empty array, so reading them back yields an
            // empty string, never null.
            if (string.IsNullOrEmpty(value))
            {
                return new byte[0];
            }

            return Encoding.UTF8.GetBytes(value.ToCharArray());
        }

        private static byte[] ConvertToBytes(float value)
        {
            return BitConverter.GetBytes(value);
        }

        private static byte[] ConvertToBytes(byte value)
        {
            return new byte[] { value };
        }

        /// <summary>
        /// Writes all TempValues and then all FanPoints, each through the generic ConvertToBytes,
        /// so the item type decides the layout. ConvertFanSpeedTempPresetDataFromBytes reads this
        /// back as 4-byte ints in groups of six.
        /// </summary>
        private static byte[] ConvertToBytes(ProDeviceFanSpeedTempPresetData data)
        {
            var result = new List<byte>();
            foreach (var item in data.TempValues.Concat(data.FanPoints))
            {
                result.AddRange(ConvertToBytes(item));
            }

            return result.ToArray();
        }
    }
}
