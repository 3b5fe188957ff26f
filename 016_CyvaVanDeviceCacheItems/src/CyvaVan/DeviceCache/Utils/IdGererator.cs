/*
 * Builds string ids: a device id from vid, pid, serial number and index, and a sensor id by
 * appending the sensor type name and index to a device id.
 */
namespace CyvaVan.DeviceCache.Utils
{
    using System;
    using CyvaVan.DeviceCache.Items.Sensors;
    using CyvaVan.Common.DevicesDefinitions;
    using CyvaVan.Common.DevicesDefinitions.Common;

    public static class IdGererator
    {
        public static string GenerateDeviceId(DeviceInstance info)
        {
            // The vid is written as four lowercase hex digits and the pid as six; a vid that
            // converts to 10 becomes "000a".
            return string.Format("vid<{0}>pid<{1}>serial<{2}>index<{3}>", VidPidConverter.ConvertVidFromStringToInt(info.DeviceTypeInfo.Vid).ToString("x4"), VidPidConverter.ConvertPidFromStringToInt(info.DeviceTypeInfo.Pid).ToString("x6"), info.SerialNumber, info.Index);
        }

        public static string GenerateSensorId(string deviceId, SensorType type, int index)
        {
            // Uses the enum member name, so renaming a SensorType member changes every sensor id
            // built from it. An undefined value gives a null name, which formats as empty.
            return string.Format("{0}senstype<{1}>sensindex<{2}>", deviceId, Enum.GetName(typeof(SensorType), type), index);
        }
    }
}
