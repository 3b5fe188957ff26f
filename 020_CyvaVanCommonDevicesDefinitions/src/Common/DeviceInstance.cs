using System;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Common.DevicesDefinitions.Common
{
    /// <summary>
    /// Gives ability to distinct instance of the same types connected to the bus.
    /// </summary>
    [Serializable]
    public struct DeviceInstance
    {
        /// <summary>
        /// Index is left out of equality and hashing, so two indexed instances with the same serial
        /// and type compare equal.
        /// </summary>
        public static bool operator ==(DeviceInstance a, DeviceInstance b)
        {
            return (a.SerialNumber == b.SerialNumber) && (a.DeviceTypeInfo == b.DeviceTypeInfo);
        }

        public static bool operator !=(DeviceInstance a, DeviceInstance b)
        {
            return !(a == b);
        }
        
        public DeviceInstance(DeviceDistinguishInfo info, string serial)
            : this()
        {
            DeviceTypeInfo = info;
            SerialNumber = serial;
        }

        public DeviceInstance(string pid, string vid, string serial)
            : this(new DeviceDistinguishInfo(pid, vid), serial)
        {
        }

        /// <summary>
        /// Index takes the position the hardware reports when several instances share a bus.
        /// </summary>
        public DeviceInstance(string pid, string vid, string serial, int index)
            : this(pid, vid, serial)
        {
            Index = index;
        }

        public DeviceDistinguishInfo DeviceTypeInfo { get; set; }

        public string SerialNumber { get; set; }

        /// <summary>
        /// When several instances are connected to the same bus they are indexed. This value matches the index the hardware provides. 
        /// </summary>
        public int Index { get; set; }

        public override string ToString()
        {
            return string.Format("Device instance: vid={0}, pid={1}, serial={2}", DeviceTypeInfo.Vid, DeviceTypeInfo.Pid, SerialNumber);
        }

        public override bool Equals(object obj)
        {
            return obj is DeviceInstance && (this == (DeviceInstance)obj);
        }

        public override int GetHashCode()
        {
            // Throws NullReferenceException when SerialNumber is null, as with a default value or
            // a null serial passed to a constructor.
            return SerialNumber.GetHashCode() ^ DeviceTypeInfo.GetHashCode();
        }
    }
}
