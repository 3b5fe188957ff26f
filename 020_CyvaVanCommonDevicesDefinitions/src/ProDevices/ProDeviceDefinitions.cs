/*
 * Declares the fixed sizes and ids of the pro device models. A base class holds an LED strip
 * count, and a fan-capable subclass adds fan, temperature, preset and buffer counts. Per-model
 * classes hold static DeviceDistinguishInfo fields that pair an Elmetec pid with the Elmetec
 * vendor id. The Barbuda family check compares a device id against ten of these main and LED ids,
 * relying on the struct's value equality.
 */
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Common.DevicesDefinitions.ProDevices
{
    public class ProDeviceDefinition
    {
        public const int LedStripsCount = 2;
    }
    
    public class ProFanDeviceDefinition : ProDeviceDefinition
    {
        public const int FansCount = 6;

        public const int TempsCount = 4;

        public const int PresetPointsCount = 6;

        public const int OutputBufferSize = 63;
    }

    public class BarbudaDeviceDefinition : ProFanDeviceDefinition
    {
        /// <summary>
        /// The object initializer yields the same value as new DeviceDistinguishInfo(pid, vid);
        /// because the struct compares by value, any copy built from the same strings equals this
        /// one.
        /// </summary>
        public static readonly DeviceDistinguishInfo DistinguishInfo = new DeviceDistinguishInfo
        {
            Pid = DeviceIdentity.Elmetec.Pid.Barbuda,
            Vid = DeviceIdentity.Elmetec.Vid,
        };

        public static readonly DeviceDistinguishInfo BootloaderDistinguishInfo = new DeviceDistinguishInfo
        {
            Pid = DeviceIdentity.Elmetec.Pid.BarbudaBootloader,
            Vid = DeviceIdentity.Elmetec.Vid,
        };

        /// <summary>
        /// "0c10led" is a separate identity from "0c10", which is why the family check lists LED
        /// ids next to the main ids.
        /// </summary>
        public static readonly DeviceDistinguishInfo LedDistinguishInfo = new DeviceDistinguishInfo
        {
            Pid = DeviceIdentity.Elmetec.Pid.BarbudaLed,
            Vid = DeviceIdentity.Elmetec.Vid,
        };
    }
    
    /// <summary>
    /// Bootloader ids are not listed, so a device that reports a bootloader pid is not a member of
    /// this family.
    /// </summary>
    public static class BarbudaFamilyDefinition
    {
        public static readonly ProDeviceProtocol ActualProtocol = ProDeviceProtocol.VerP04;
        
        public static bool IsMember(DeviceDistinguishInfo deviceInfo)
        {
            return deviceInfo.Equals(BarbudaDeviceDefinition.DistinguishInfo) ||
                   deviceInfo.Equals(BarbudaDeviceDefinition.LedDistinguishInfo) ||
                   deviceInfo.Equals(JotunDeviceDefinition.DistinguishInfo) ||
                   deviceInfo.Equals(JotunDeviceDefinition.LedDistinguishInfo) ||
                   deviceInfo.Equals(RevenantDeviceDefinition.DistinguishInfo) ||
                   deviceInfo.Equals(RevenantDeviceDefinition.LedDistinguishInfo) ||
                   deviceInfo.Equals(SurturDeviceDefinition.DistinguishInfo) ||
                   deviceInfo.Equals(SurturDeviceDefinition.LedDistinguishInfo) ||
                   deviceInfo.Equals(CrystalDeviceDefinition.DistinguishInfo) ||
                   deviceInfo.Equals(CrystalDeviceDefinition.LedDistinguishInfo);
        }
    }
    
    /// <summary>
    /// Derives only from ProDeviceDefinition, so it has the LED strip count but none of the fan,
    /// temperature or preset counts, and it declares its own OutputBufferSize.
    /// </summary>
    public class BorealisDeviceDefinition : ProDeviceDefinition
    {
        public static readonly DeviceDistinguishInfo DistinguishInfo = new DeviceDistinguishInfo
        {
            Pid = DeviceIdentity.Elmetec.Pid.Borealis,
            Vid = DeviceIdentity.Elmetec.Vid,
        };

        public static readonly DeviceDistinguishInfo BootloaderDistinguishInfo = new DeviceDistinguishInfo
        {
            Pid = DeviceIdentity.Elmetec.Pid.BorealisBootloader,
            Vid = DeviceIdentity.Elmetec.Vid,
        };
        
        public const int OutputBufferSize = 63;
    }
    
    /// <summary>
    /// Crystal's main and LED ids are both in BarbudaFamilyDefinition's list; its bootloader id is
    /// not.
    /// </summary>
    public sealed class CrystalDeviceDefinition : ProFanDeviceDefinition
    {
        public static readonly DeviceDistinguishInfo DistinguishInfo = new DeviceDistinguishInfo
        {
            Pid = DeviceIdentity.Elmetec.Pid.Crystal,
            Vid = DeviceIdentity.Elmetec.Vid,
        };

        public static readonly DeviceDistinguishInfo BootloaderDistinguishInfo = new DeviceDistinguishInfo
        {
            Pid = DeviceIdentity.Elmetec.Pid.CrystalBootloader,
            Vid = DeviceIdentity.Elmetec.Vid,
        };

        public static readonly DeviceDistinguishInfo LedDistinguishInfo = new DeviceDistinguishInfo
        {
            Pid = DeviceIdentity.Elmetec.Pid.CrystalLed,
            Vid = DeviceIdentity.Elmetec.Vid,
        };
    }
}
