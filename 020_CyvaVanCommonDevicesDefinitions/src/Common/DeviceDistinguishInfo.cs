/*
 * Identifies a kind of device by its vendor and product id strings, with value equality over both
 * ids so instances can be compared, hashed and used as keys.
 */
using System;

namespace CyvaVan.Common.DevicesDefinitions.Common
{
    /// <summary>
    /// Info about type of device on bus.
    /// </summary>
    [Serializable]
    public struct DeviceDistinguishInfo
    {
        public static bool operator ==(DeviceDistinguishInfo a, DeviceDistinguishInfo b)
        {
            // String == is ordinal and case-sensitive, so "0C10" and "0c10" count as different
            // devices.
            return (a.Vid == b.Vid) && (a.Pid == b.Pid);
        }

        public static bool operator !=(DeviceDistinguishInfo a, DeviceDistinguishInfo b)
        {
            return !(a == b);
        }
        
        public DeviceDistinguishInfo(string pid, string vid)
            : this()
        {
            Pid = pid;
            Vid = vid;
        }

        public string Pid { get; set; }

        public string Vid { get; set; }

        public override bool Equals(object obj)
        {
            return obj is DeviceDistinguishInfo && (this == (DeviceDistinguishInfo)obj);
        }

        public override int GetHashCode()
        {
            return Pid.GetHashCode() ^ Vid.GetHashCode();
        }
    }
}
