using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace CyvaVan.Common.Shared.Settings.Led
{
    [Serializable]
    public class LedNativeChannels
    {
        /// <summary>
        /// First native led channel LED group settings.
        /// </summary>
        public LedNativeGroup[] FirstChannelGroups { get; set; }

        /// <summary>
        /// Second native led channel LED group settings.
        /// </summary>
        public LedNativeGroup[] SecondChannelGroups { get; set; }

        /// <summary>
        /// First native led channel brightness.
        /// </summary>
        public byte FirstBrightness { get; set; }

        /// <summary>
        /// Second native led channel brightness.
        /// </summary>
        public byte SecondBrightness { get; set; }

        /// <summary>
        /// First native led channel mode.
        /// </summary>
        public LedNativeMode FirstMode { get; set; }

        /// <summary>
        /// Second native led channel mode.
        /// </summary>
        public LedNativeMode SecondMode { get; set; }

        /// <summary>
        /// Uses BinaryFormatter, so the saved bytes only load back into matching type definitions.
        /// </summary>
        public byte[] ConvertToBytes()
        {
            var formatter = new BinaryFormatter();
            using (MemoryStream ms = new MemoryStream())
            {
                formatter.Serialize(ms, this);

                return ms.ToArray();
            }
        }

        public static LedNativeChannels RestoreFromBytes(byte[] bytes)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                // The binder limits which types the stored bytes may create; it must be set before
                // Deserialize is called.
                formatter.Binder = new LedNativeChannelsBinder();

                ms.Write(bytes, 0, bytes.Length);
                ms.Seek(0, SeekOrigin.Begin);

                return (LedNativeChannels)formatter.Deserialize(ms);
            }
        }

        /// <summary>
        /// Restricts deserialization to the led settings types, enums and primitives.
        /// </summary>
        private sealed class LedNativeChannelsBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Throws for any type name that cannot be resolved instead of returning null.
                var type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
                if (type == null)
                {
                    throw new SerializationException("Unknown type in led channel data: " + typeName);
                }

                // For arrays the element type is checked, so an array of LedNativeGroup is
                // accepted through its assembly.
                var elementType = type.IsArray ? type.GetElementType() : type;
                if (elementType.Assembly == typeof(LedNativeChannels).Assembly || elementType.IsEnum || elementType.IsPrimitive)
                {
                    return type;
                }

                throw new SerializationException("Unexpected type in led channel data: " + typeName);
            }
        }
    }
}
