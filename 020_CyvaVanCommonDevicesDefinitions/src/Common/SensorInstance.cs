/*
 * A value-type key for one sensor, made of its parent device, the name it was reported under and
 * an optional identifier, compared with custom equality.
 */
using System;

namespace CyvaVan.Common.DevicesDefinitions.Common
{
    [Serializable]
    public struct SensorInstance
    {
        /// <summary>
        /// Holds the default value with all properties at their defaults; Empty hands out a copy of
        /// it, as with any struct.
        /// </summary>
        private static SensorInstance empty = new SensorInstance();

        public SensorInstance(DeviceInstance instance,
            string originalName)
            : this()
        {
            OriginalName = originalName;
            ParentDevice = instance;
        }

        public SensorInstance(DeviceInstance instance,
            string originalName,
            string identifier) : this(instance, originalName)
        {
            Identifier = identifier;
        }


        public static SensorInstance Empty
        {
            get { return empty; }
        }

        public string Identifier { get; set; }

        public string OriginalName { get; set; }

        public DeviceInstance ParentDevice { get; set; }

        /// <summary>
        /// Names compare case-insensitively with null treated as empty, so a null name equals an
        /// empty one; ParentDevice uses DeviceInstance's own == and Identifier an exact string
        /// compare.
        /// </summary>
        public static bool operator ==(SensorInstance a, SensorInstance b)
        {
            string aOriginalName = a.OriginalName ?? string.Empty;
            string bOriginalName = b.OriginalName ?? string.Empty;

            return aOriginalName.ToLowerInvariant() == bOriginalName.ToLowerInvariant()
                   && a.ParentDevice == b.ParentDevice
                   && a.Identifier == b.Identifier;
        }

        public static bool operator !=(SensorInstance a, SensorInstance b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is SensorInstance && this == (SensorInstance) obj;
        }

        /// <summary>
        /// Builds the hash from the name, the parent's SerialNumber and the identifier joined into
        /// one string.
        /// </summary>
        public override int GetHashCode()
        {
            return (OriginalName + ParentDevice.SerialNumber + Identifier).GetHashCode();
        }
    }
}
