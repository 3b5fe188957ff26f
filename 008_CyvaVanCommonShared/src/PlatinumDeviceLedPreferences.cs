/*
 * Stores the LED preferences of a cooler device and converts them to and from bytes with
 * BinaryFormatter. Restoring goes through the shared settings binder, which limits the types the
 * bytes may contain. GetColor reads the palette with a bounds check.
 */
using System;
using System.Dynamic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared.Settings;

namespace CyvaVan.Common.Shared
{
    [Serializable]
    public class PlatinumDeviceLedPreferences
    {
        public PlatinumCoolerFanType FanType { get; set; }
        public PlatinumDeviceLedEffectType EffectType { get; set; }
        public PlatinumDeviceLedEffectSpeed Speed { get; set; }
        public PlatinumDeviceLedColorMode ColorMode { get; set; }
        public PlatinumDeviceLedEffectDirection Direction { get; set; }
        public byte Brightness { get; set; }
        public RgbColor[] Colors { get; set; }
        public int[] Temperatures { get; set; }

        public byte[] ConvertToBytes()
        {
            var bf = new BinaryFormatter();
            using(var ms = new MemoryStream())
            {
                bf.Serialize(ms, this);
                // MemoryStream.ToArray copies the bytes out, so the array stays valid after the
                // stream is disposed.
                return ms.ToArray();
            }
        }

        public static PlatinumDeviceLedPreferences RestoreFromBytes(byte[] bytes)
        {
            using(var ms = new MemoryStream())
            {
                var bf = new BinaryFormatter();
                // A disallowed type in the bytes makes Deserialize throw SerializationException
                // instead of loading that type.
                bf.Binder = SettingsSerializationBinder.Instance;
                ms.Write(bytes, 0, bytes.Length);
                // Rewinds to the start, because writing left the position at the end.
                ms.Seek(0, SeekOrigin.Begin);
                return (PlatinumDeviceLedPreferences)bf.Deserialize(ms);
            }
        }

        public RgbColor GetColor(int i)
        {
            // Out-of-range indexes give default(RgbColor): with three colors, both i = 3 and i =
            // -1 land here. A null Colors array throws.
            if(Colors.Length <= i || i < 0)
            {
                return default(RgbColor);
            }

            return Colors[i];
        }
    }
}
