/*
 * Holds the DRAM lighting settings as a serializable bag of values and converts them to and from a
 * byte array with BinaryFormatter. Restoring goes through the shared settings binder, so only the
 * type families it accepts can appear in the bytes.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;

namespace CyvaVan.Common.Shared
{
    [Serializable]
    public class DramRgbProSettings
    {
        public DramRgbProEffectType EffectType { get; set; }
        public DramRgbProEffectSpeed Speed { get; set; }
        public DramRgbProColorMode ColorMode { get; set; }
        public DramRgbProDirection Direction { get; set; }
        public byte Brightness { get; set; }
        public uint RandomSeed { get; set; }
        public RgbColor[] Colors { get; set; }
        public int[] Temperatures { get; set; }
        /// <summary>
        /// Holds one entry per memory slot, identified by SlotIndex.
        /// </summary>
        public DramRgbProGeometrySettings[] Geometries { get; set; }
        public int[] SyncModules { get; set; }

        public long StartTimestamp { get; set; }
        public bool IsBrightnessOnly { get; set; }

        public byte[] ConvertToBytes()
        {
            var bf = new BinaryFormatter();
            using(var ms = new MemoryStream())
            {
                // Serializes the whole object graph, including the arrays and the geometry
                // entries, so every referenced type must be marked Serializable.
                bf.Serialize(ms, this);
                return ms.ToArray();
            }
        }

        public static DramRgbProSettings RestoreFromBytes(byte[] bytes)
        {
            using(var ms = new MemoryStream())
            {
                var bf = new BinaryFormatter();
                // Without this binder any type named in the bytes could be loaded; with it, a
                // disallowed type ends the call with SerializationException.
                bf.Binder = SettingsSerializationBinder.Instance;
                ms.Write(bytes, 0, bytes.Length);
                // The write leaves the position at the end, so the stream is rewound before
                // Deserialize reads from the start.
                ms.Seek(0, SeekOrigin.Begin);
                return (DramRgbProSettings)bf.Deserialize(ms);
            }
        }
    }

    [Serializable]
    public class DramRgbProGeometrySettings
    {
        public byte SlotIndex { get; set; }
        public int ModeOption { get; set; }
        public byte[] Geometry { get; set; }
    }
}
